/*
 * Runs a colour-ranking test: the user clicks eight colour buttons in order of preference, and
 * each click disables its button. The eighth click builds the results. Each rank's colour becomes
 * a sentence, taken from the first table for ranks 1–4 and from the second for ranks 5–8. The
 * sentences appear in a text box that replaces the colour panels. The sentences and their ranks
 * are then stored as one row in the result table for the current UserSession user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace TestConnectAI
{
    public partial class LuscherTest : Window
    {
        /// <summary>
        /// Background strings in click order, with index 0 as the first pick. Nothing clears this
        /// list, so one window instance runs the test once.
        /// </summary>
        private readonly List<string> selectedColors = new List<string>();
        private readonly string[] decode = new string[] { "+", "+", "X", "X", "=", "=", "-", "-" };
        /// <summary>
        /// Sentences for ranks 1 to 4, keyed by the colour names that GetColorInterpretation
        /// produces.
        /// </summary>
        private readonly Dictionary<string, string> colorInterpretationPositive = new Dictionary<string, string>
        {
            {"Синий", "потребность в покое, эмоциональной стабильности и гармоничных отношениях"},
            {"Зелёный", "говорит о стремлении к контролю, силе и стабильности"},
            {"Красный", "говорит о потребности в динамике, возбуждении или самореализации"},
            {"Жёлтый", "стремлении к будущему, жажде перемен и вдохновения"},
            {"Фиолетовый", "указывает на романтичность, фантазию или стремление к необычному"},
            {"Коричневый", "то может указывать на усталость, потребность в отдыхе или физическом комфорте"},
            {"Серый", "может свидетельствовать о стремлении избегать конфликтов или ответственности"},
            {"Чёрный", "о желании освободиться от ограничений или переживаниях"}
        };
        /// <summary>
        /// Sentences for ranks 5 to 8, with the same eight keys as the table above.
        /// </summary>
        private readonly Dictionary<string, string> colorInterpretationNegative = new Dictionary<string, string>
        {
            {"Синий", "может говорить о внутреннем беспокойстве или чувстве одиночества."},
            {"Зелёный", "может свидетельствовать о чувстве слабости или утрате уверенности"},
            {"Красный", "может означать усталость, избегание напряжения или подавленность"},
            {"Жёлтый", "пессимизм, разочарование или скепсис"},
            {"Фиолетовый", "о рационализме или недоверии к чувствам"},
            {"Коричневый", "может отражать игнорирование телесных потребностей"},
            {"Серый", "говорит о готовности участвовать в жизни и эмоциональной открытости"},
            {"Чёрный", "избегание негативных эмоций или неприятия радикальных изменений"}
        };

        /// <summary>
        /// Maps each interpretation sentence to its zero-based rank. Add would throw on a repeated
        /// sentence, but that cannot happen: each colour appears once, and no two sentences across
        /// the tables are equal.
        /// </summary>
        private Dictionary<string, int> testResult = new Dictionary<string, int>();

        public LuscherTest()
        {
            InitializeComponent();
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button colorButton)
            {
                // Brush.ToString gives the "#AARRGGBB" form that GetColorInterpretation's switch
                // matches, e.g. "#FFFF0000" for Red.
                string selectedColor = colorButton.Background.ToString();
                selectedColors.Add(selectedColor);
                // Disabling the button stops a colour from being picked twice, so the list never
                // holds duplicates.
                colorButton.IsEnabled = false;

                // True once, on the eighth pick, when every colour has been ranked.
                if (selectedColors.Count == 8)
                {
                    ShowResults();
                }
            }
        }

        private void ShowResults()
        {
            StringBuilder result = new StringBuilder("Результаты теста Люшера:\n\n");
            for (int i = 0; i < selectedColors.Count; i++)
            {
                // The interpretation sentence for the colour at this rank.
                string interpretation = GetColorInterpretation(selectedColors[i], i);
                // Ranks are shown starting at 1, so i = 0 prints "1. ".
                result.AppendLine($"{i + 1}. {interpretation}");
                testResult.Add(interpretation, i);
            }

            ResultTextBox.Text = result.ToString();
            TitleTextBox.Visibility = Visibility.Hidden;
            ColorPanelMain.Visibility = Visibility.Hidden;
            ColorPanelMinor.Visibility = Visibility.Hidden;
            ResultTextBox.Visibility = Visibility.Visible;
            
            // Saving runs after the text is shown, so a failed insert still leaves the results on
            // screen.
            saveResult();
        }

        private string GetColorInterpretation(string colorHex, int i)
        {
            // Turns the ARGB string into the colour-name key used by both interpretation tables. A
            // string not listed here stays unchanged.
            switch (colorHex)
            {
                case "#FFFF0000": colorHex = "Красный"; break;
                case "#FF0000FF": colorHex = "Синий"; break;
                case "#FF008000": colorHex = "Зелёный"; break;
                case "#FFFFFF00": colorHex = "Жёлтый"; break;
                case "#FF800080": colorHex = "Фиолетовый"; break;
                case "#FFA52A2A": colorHex = "Коричневый"; break;
                case "#FF000000": colorHex = "Чёрный"; break;
                case "#FF808080": colorHex = "Серый"; break;
            }
            
            // The zero-based rank picks the table. i = 3 (the fourth pick) reads the first table;
            // i = 4 (the fifth pick) reads the second.
            if (i < 4)
                colorHex = colorInterpretationPositive[colorHex];
            else
                colorHex = colorInterpretationNegative[colorHex];
            
            return colorHex;
        }

        private void saveResult()
        {
            try
            {
                // With no picks recorded, nothing is written.
                if (testResult == null || testResult.Count == 0) return;
                
                string seanse = "Тест Люшера";

                string emotionsResult = SerializeEmotionSave(testResult);
                string healthResult = SerializeEmotionSave(testResult);
                // Local time, in a format whose stored values sort as text in time order.
                string dateAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                
                string dbPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");
                string connectionString = $"Data Source={dbPath};Version=3;";

                string insertQuery = "INSERT INTO result (seanse, emotions, health, main_emotion, patient_id, created_at) VALUES (@seanse, @emotions, @health, @main_emotion, @patient_id, @created_at)";

                using (var connection = new System.Data.SQLite.SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new System.Data.SQLite.SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("seanse", seanse);
                        command.Parameters.AddWithValue("emotions", emotionsResult);
                        command.Parameters.AddWithValue("health", healthResult);
                        // main_emotion gets this fixed text, not a value derived from the picks.
                        command.Parameters.AddWithValue("main_emotion", "Результат");
                        // Ties the row to whichever user UserSession holds at save time.
                        command.Parameters.AddWithValue("patient_id", UserSession.UserId);
                        command.Parameters.AddWithValue("created_at", dateAt);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from opening the file to the insert, is shown as a message, and the
                // window stays open.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes the map as JSON-style text, with keys in quotes exactly as stored and ranks as
        /// bare numbers. For example, entries A→0 and B→1 give {"A": 0, "B": 1}.
        /// </summary>
        private string SerializeEmotionSave(Dictionary<string, int> emotionSave)
        {
            StringBuilder json = new StringBuilder();
            json.Append("{");
            foreach (var entry in emotionSave)
            {
                json.Append($"\"{entry.Key}\": {entry.Value}, ");
            }
            if (emotionSave.Count > 0)
            {
                // Removes the ", " after the last entry. This step is skipped for an empty map,
                // which yields "{}".
                json.Length -= 2;
            }
            json.Append("}");
            return json.ToString();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Escape closes the window, the same as the Close and Back buttons.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
