using System.Windows;

namespace TestConnectAI
{
    /// <summary>
    /// Static holder for the four scale values. Each reads 0 until set, whereas the health table
    /// defaults each scale column to 1.
    /// </summary>
    public static class CurrentHealth
    {
        public static int Satisfaction { get; private set; }
        public static void SetSatisfaction(int satisfaction) => Satisfaction = satisfaction;  // Метод для установки Удовлетворенности

        public static int Mood { get; private set; }
        public static void SetMood(int mood) => Mood = mood;  // Метод для установки Настроения

        public static int Wellbeing { get; private set; }
        public static void SetWellbeing(int wellbeing) => Wellbeing = wellbeing;  // Метод для установки Самочувствия

        public static int Productivity { get; private set; }
        public static void SetProductivity(int productivity) => Productivity = productivity;  // Метод для установки Душевной заряженности

    }
}
