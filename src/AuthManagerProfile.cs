using System.Windows;

namespace TestConnectAI
{
    /// <summary>
    /// Process-wide holder for the signed-in manager. LogIn sets Id, Name, Email and Access from
    /// the matching users row but not ManagerLogin, which keeps its initial value.
    /// </summary>
    public static class AuthManagerProfile
    {
        public static int ManagerId { get; private set; } = 1;          // Глобальное поле для хранения ID Авторищованного Менеджера
        public static string ManagerName { get; private set; } = "Deafult";    // Глобальное поле для хранения Имени Авторищованного Менеджера
        public static string ManagerAccess { get; private set; } = "USER";    // Глобальное поле для хранения Доступа Авторищованного Менеджера
        public static string ManagerLogin { get; private set; } = "user";    // Глобальное поле для хранения Логина Авторищованного Менеджера
        public static string ManagerEmail { get; private set; } = "deafult@mail.ru";    // Глобальное поле для хранения Почты Авторищованного Менеджера

        /// <summary>
        /// The setters do no validation, so null or empty values are stored as given.
        /// </summary>
        public static void SetManagerId(int managerId) => ManagerId = managerId;  // Метод для установки ID Авторищованного Менеджера
        public static void SetManagerName(string managerName) => ManagerName = managerName;  // Метод для установки Имени Авторищованного Менеджера
        public static void SetManagerAccess(string managerAccess) => ManagerAccess = managerAccess;  // Метод для установки Доступа Авторищованного Менеджера
        public static void SetManagerLogin(string managerLogin) => ManagerLogin = managerLogin;  // Метод для установки Логина Авторищованного Менеджера
        public static void SetManagerEmail(string managerEmail) => ManagerEmail = managerEmail;  // Метод для установки Почты Авторищованного Менеджера
    }
}
