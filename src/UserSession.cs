using System.Windows;

namespace TestConnectAI
{
    /// <summary>
    /// Process-wide session values. UserId reads 0 and bpmAvg 0.0 until they are set.
    /// </summary>
    public static class UserSession
    {
        public static int UserId { get; private set; }  // Глобальное поле для хранения ID пользователя
        public static void SetUserId(int userId) => UserId = userId;  // Метод для установки ID пользователя

        public static double bpmAvg { get; private set; }
        public static void SetBpmAvg(double bpm ) => bpmAvg = bpm;

    }
}
