/*
 * Shows a patient's stored test results in a WPF window, reading the result table of a SQLite
 * database in the application folder for UserSession.UserId. At construction LoadResultsDates
 * fills the combo box with session timestamps. SelectionChanged then sends each choice one of two
 * ways: a single session goes through LoadResultsByDate to DrawPlot or psyTestResult, and a trend
 * over all sessions goes through a Get…FromDatabase method to UpdateChartSingleEmotion or
 * UpdateChartAllEmotions. Emotion scores are stored as JSON text of name-number pairs keyed by the
 * English names in allEmotions, while health ratings use Russian keys and are shown as "из 10".
 * Each drawing method sets the visibility of the bar chart, pie chart, toggle and text box itself,
 * so the screen reflects whichever method ran last. Every query opens its own connection and
 * disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveCharts.Wpf;
using System.Data.SQLite;
using System.IO;
using LiveCharts;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using System.Text;
using System.Security.Cryptography;
using System.Data;


namespace TestConnectAI
{
    /// <summary>
    /// Логика взаимодействия для Results.xaml
    /// </summary>
    public partial class Results : Window
    {
        // Подключение к базе данных.
        readonly static string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        /// <summary>
        /// Reference supplied by GetMenuContext; it is null until that method has been called.
        /// </summary>
        BaseMenu menu = null;

        // Словарь для перевода эмоций
        Dictionary<string, string> emotionMapping = new Dictionary<string, string>
        {
            { "Страх", "fear" },
            { "Грусть", "sadness" },
            { "Злость", "anger" },
            { "Радость", "happiness" },
            { "Удивление", "surprise" },
            { "Безразличие", "neutral" },
            { "Раздражение", "disgust" }
        };

        /// <summary>
        /// Reverse of emotionMapping: turns the English keys found in the stored emotions JSON back
        /// into the Russian titles used as line legends in UpdateChart and UpdateChartAllEmotions.
        /// Those lookups use the indexer, so every entry of allEmotions must be a key here or a
        /// KeyNotFoundException follows.
        /// </summary>
        Dictionary<string, string> emotionTitles = new Dictionary<string, string>
        {
            { "fear", "Страх" },
            { "sadness", "Грусть" },
            { "anger", "Злость" },
            { "happiness", "Радость" },
            { "surprise", "Удивление" },
            { "neutral", "Безразличие" },
            { "disgust", "Раздражение" },
        };

        /// <summary>
        /// Fixed order in which the trend charts add one line per emotion. DrawPlot reads the same
        /// seven keys in this same order for its columns, which keeps them aligned with its Russian
        /// axis labels.
        /// </summary>
        string[] allEmotions = { "fear", "sadness", "anger", "happiness", "surprise", "neutral", "disgust" };
        /// <summary>
        /// Starts with the bar chart, text box and toggle hidden so nothing is shown before a
        /// selection. The pie chart is not touched here; DrawPlot and the Update methods set its
        /// visibility later.
        /// </summary>
        public Results()
        {
            InitializeComponent();

            EmotionBarChart.Visibility = Visibility.Hidden;
            ResultTextBox.Visibility = Visibility.Hidden;
            ToggleButton.Visibility = Visibility.Hidden;

            // Must follow InitializeComponent, because that call creates the named controls this
            // method fills. The method may also select the first combo entry.
            LoadResultsDates();


            
        }

        /// <summary>
        /// Opens the Control window first and then closes this one. The close is queued on the
        /// dispatcher at Background priority, so it runs only after this click handler has returned
        /// and the new window has been shown.
        /// </summary>
        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Control mainMenu = new Control();
            mainMenu.Show();
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.Close();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Stores the menu the caller passes. It may be called at any time after construction and
        /// replaces any earlier value.
        /// </summary>
        public void GetMenuContext(BaseMenu baseMenu)
        {
            menu = baseMenu;
        }

        /// <summary>
        /// Routes a combo selection by the type of the chosen item. For ComboBoxItem entries, "Всё"
        /// draws every emotion across all sessions, and any other text is translated through
        /// emotionMapping to draw a single-emotion trend. Plain string entries, added by
        /// LoadResultsDates, are session timestamps and show one session.
        /// </summary>
        private void ResultsDateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ResultsDateComboBox.SelectedItem != null)
            {
                // Проверка на выбор элемента списка
                var selectedEmotion = (ResultsDateComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
                // A plain string item makes the as-cast yield null, so selectedEmotion is null and
                // control falls through to the date branch below.
                if (selectedEmotion == "Всё")
                {
                    // The all-emotions path reads no health data; it draws seven lines with one
                    // point per stored session.
                    var allEmotionValues = GetAllEmotionsValuesFromDatabase(UserSession.UserId);
                    UpdateChartAllEmotions(allEmotionValues); // Обновление графика всех эмоций
                }
                else if (!string.IsNullOrEmpty(selectedEmotion))
                {
                    // Indexer lookup: text that is not a key of emotionMapping throws
                    // KeyNotFoundException. For example, "Страх" gives the key "fear", which is
                    // then used to pick that score out of each session.
                    string selectedEmotionKey = emotionMapping[selectedEmotion];
                    var emotionValues = GetEmotionValuesFromDatabase(selectedEmotionKey, UserSession.UserId);
                    UpdateChartSingleEmotion(emotionValues, selectedEmotion, selectedEmotionKey); // Обновление графика для одной эмоции
                }
                else
                {
                    // Reached for timestamp strings and also for the placeholder that
                    // LoadResultsDates adds when there are no results. The placeholder matches no
                    // created_at value, so nothing is drawn for it.
                    string selectedItem = (string)ResultsDateComboBox.SelectedItem;
                    // Если выбрана дата, отображаем результаты за выбранную дату
                    LoadResultsByDate(selectedItem);
                }
            }
        }

        /// <summary>
        /// Loads every result row saved at the given timestamp for the current user and shows it. A
        /// row whose main_emotion has at least two space-separated words is an emotion session and
        /// is drawn by DrawPlot. Anything shorter is listed as text by psyTestResult. When several
        /// rows match, each one redraws the same controls, so the last row read stays on screen.
        /// </summary>
        private void LoadResultsByDate(string date)
        {
            // created_at is compared as text, so a row is found only when its stored value reads
            // exactly like the combo entry, which LoadResultsDates formats as yyyy-MM-dd HH:mm:ss.
            string query = "SELECT seanse, emotions, health, main_emotion FROM result WHERE created_at = @date AND patient_id = @patient_id";
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    // The timestamp is bound as a parameter, so its text reaches SQLite unchanged,
                    // colons and spaces included.
                    command.Parameters.AddWithValue("@date", date);
                    command.Parameters.AddWithValue("@patient_id", UserSession.UserId);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Извлечение данных
                            string seanse = reader["seanse"].ToString();
                            string emotionsJson = reader["emotions"].ToString();
                            string healthJson = reader["health"].ToString();
                            // Split on single spaces. An empty main_emotion still gives a
                            // one-element array, so it takes the text branch.
                            string[] mainEmotion = reader["main_emotion"].ToString().Split(' ');

                            
                            if (mainEmotion.Length >= 2)
                            {
                                // Builds the caption from the first two words with the session
                                // name quoted between them, plus a third word when one is present.
                                // For example, main_emotion "A B C" with seanse "S" gives A "S" B
                                // C. Any words after the third are dropped.
                                ResultDescriptionText.Text = mainEmotion[0] + " \"" + reader["seanse"].ToString() + "\" " + mainEmotion[1] + " " + ((mainEmotion.Length > 2) ?  mainEmotion[2] : "");
                                DrawPlot(seanse, emotionsJson, healthJson, mainEmotion);
                            }
                            else
                            {
                                ResultDescriptionText.Text = seanse;
                                psyTestResult(emotionsJson);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a non-emotion result as plain text. Each name in the emotions column is printed
        /// after its integer value plus one, so {"X": 0, "Y": 1} becomes "1. X" and "2. Y". Lines
        /// follow the dictionary's enumeration order and are not sorted by value.
        /// </summary>
        private void psyTestResult(string emotionsJson)
        {
            Dictionary<string, int> emotionValues = JsonConvert.DeserializeObject<Dictionary<string, int>>(emotionsJson);

            // Отображение текста
            ResultHealthText.Text = "";
            // The pie chart is hidden as well, because an earlier DrawPlot call may have left it
            // visible.
            EmotionBarChart.Visibility = Visibility.Hidden;
            EmotionPieChart.Visibility = Visibility.Hidden;
            ToggleButton.Visibility = Visibility.Hidden;
            ResultTextBox.Visibility = Visibility.Visible;
            StringBuilder result = new StringBuilder("Результат:\n\n");
            foreach (var emotion in emotionValues)
            {
                result.AppendLine($"{emotion.Value + 1}. {emotion.Key}");
            }
            ResultTextBox.Text = result.ToString();
        }

        /// <summary>
        /// Draws one emotion session as two charts: a pie of each emotion's share, and a bar chart
        /// of the seven emotion scores with four flat lines for the health ratings. Both charts are
        /// filled on every call; ToggleButton only decides which one is visible, and its Checked
        /// and Unchecked handlers swap them without redrawing. Pie series persist between calls and
        /// are updated in place by title, while the bar chart's series collection is replaced each
        /// time.
        /// </summary>
        private void DrawPlot(string seanse, string emotionsJson, string healthJson, string[] mainEmotion)
        {
            // Отображение круговой или столбчатой диаграммы
            if (ToggleButton.IsChecked == false)
            {
                EmotionBarChart.Visibility = Visibility.Visible;
                EmotionPieChart.Visibility = Visibility.Collapsed;
            }
            else
            {
                EmotionBarChart.Visibility = Visibility.Collapsed;
                EmotionPieChart.Visibility = Visibility.Visible;
            }
            ToggleButton.Visibility = Visibility.Visible;
            ResultTextBox.Visibility = Visibility.Hidden;
            ResultTextBox.Text = "";

            // Десериализация JSON
            Dictionary<string, int> healthValues = JsonConvert.DeserializeObject<Dictionary<string, int>>(healthJson);
            // Both JSON columns are deserialized outside any try, so a malformed value ends the
            // method before either chart is updated. The strongest emotion is then found with
            // Aggregate. On a tie the later entry wins because the comparison is strict, and an
            // empty emotions object makes Aggregate throw.
            Dictionary<string, int> emotionValues = JsonConvert.DeserializeObject<Dictionary<string, int>>(emotionsJson);

            // Основная эмоция
            var mainEmotionEntry = emotionValues.Aggregate((x, y) => x.Value > y.Value ? x : y); // Выбор самой сильной эмоции пользователя по значению


            // Обновление диаграммы
            if (ToggleButton.IsChecked == true)
            {
                EmotionBarChart.Visibility = Visibility.Collapsed;         // Скрываем столбчатую диаграмму
            }

            // ------------------------------------------------ Обновление круговой диаграммы
            try
            {
                // Shares are taken against the sum of all emotion scores: fear 20 out of a total
                // of 80 gives 25%. If every score is zero, the division yields NaN, which fails
                // the > 0 test, so no new slice is created.
                int totalEmotions = emotionValues.Values.Sum();

                foreach (var kvp in emotionValues)
                {
                    // Series are matched by their title, which is the English emotion key, so a
                    // slice made for an earlier session is reused rather than added a second time.
                    var pieSeries = EmotionPieChart.Series.FirstOrDefault(s => s.Title == kvp.Key) as PieSeries;
                    double percentage = ((double)kvp.Value / totalEmotions) * 100;

                    if (pieSeries != null)
                    {
                        // Обновление значения для существующей серии
                        pieSeries.Values[0] = percentage; // Предполагая, что у вас одно значение на серию
                    }
                    else if (percentage > 0) // Добавление новой серии только при значении большем нуля
                    {
                        // Добавление новой серии
                        var newPieSeries = new PieSeries
                        {
                            Title = kvp.Key,
                            Values = new ChartValues<double> { percentage },
                            DataLabels = true,
                            LabelPoint = (chartPoint) => string.Format("{0}: {1:F2}%", kvp.Key, chartPoint.Y),
                            Fill = GetColorForEmotion(kvp.Key), // Метод для определения цвета
                            Foreground = Brushes.Black, // Цвет текста внутри сегментов
                            FontSize = 16,
                            LabelPosition = PieLabelPosition.InsideSlice
                        };

                        // Each new slice labels itself with its key and its share to two decimals,
                        // for example "fear: 25.00%", and takes its colour from
                        // GetColorForEmotion. A slice at 0% is never created, though an existing
                        // slice can be updated down to 0.
                        EmotionPieChart.Series.Add(newPieSeries);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the message and stack trace, then carries on to the bar chart, so a
                // failure in the pie does not stop it.
                MessageBox.Show("Ошибка обновления круговой диаграммы: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }



            // Скрытие круговой диаграммы при выключенном переключателе
            if (ToggleButton.IsChecked == false) // Проверка на кнопку переключения
                EmotionPieChart.Visibility = Visibility.Collapsed;             //Скрываем круговую диаграмму

            // Обновление данных на diagrame
            try
            {   
                // Multiplying comes before the integer division, so only the result is cut to a
                // whole number. A value of 57 with health 8 gives 57 × 8 = 456, then 456 / 10 = 45.
                var adjustedHealthValues = new int[] 
                {
                    mainEmotionEntry.Value * healthValues["Настроение"] / 10,
                    mainEmotionEntry.Value * healthValues["Самочувствие"] / 10,
                    mainEmotionEntry.Value * healthValues["Работоспособность"] / 10,
                    mainEmotionEntry.Value * healthValues["Удовлетворенность здоровьем"] / 10
                };

                // The whole series collection is replaced, which discards any series left by a
                // trend view. Column values are read in allEmotions order to line up with the axis
                // labels set below. Each health rating becomes a line holding the same adjusted
                // value seven times, one point per column, so it draws flat across the chart. Its
                // title shows the rating times ten as a percent, so 8 gives "80 %". A missing key
                // throws, and the empty catch then leaves the chart as it was.
                EmotionBarChart.Series = new SeriesCollection
                {
                    new ColumnSeries
                    {
                        Title = "\nЭмоции",
                        Values = new ChartValues<int>
                        {
                            emotionValues["fear"],
                            emotionValues["sadness"],
                            emotionValues["anger"],
                            emotionValues["happiness"],
                            emotionValues["surprise"],
                            emotionValues["neutral"],
                            emotionValues["disgust"]
                        },
                    },
                    new LineSeries
                    {
                        Title = $"Настроение ({healthValues["Настроение"]*10} %)",
                        Values = new ChartValues<int>
                        {
                            adjustedHealthValues[0],
                            adjustedHealthValues[0],
                            adjustedHealthValues[0],
                            adjustedHealthValues[0],
                            adjustedHealthValues[0],
                            adjustedHealthValues[0],
                            adjustedHealthValues[0]
                        },
                        LineSmoothness = 0,                         // Разброс данных на графике
                        StrokeThickness = 2,                        // Толщина линии
                        PointGeometry = null,                       // Если хотите убрать треугольники на линии
                        Fill = System.Windows.Media.Brushes.Transparent, // Если хотите убрать фоновое окрашивание под линиями
                        Stroke = Brushes.Orange
                    },
                    new LineSeries
                    {
                        Title = $"Самочувствие ({healthValues["Самочувствие"]*10} %)",
                        Values = new ChartValues<int>
                        {
                            adjustedHealthValues[1],
                            adjustedHealthValues[1],
                            adjustedHealthValues[1],
                            adjustedHealthValues[1],
                            adjustedHealthValues[1],
                            adjustedHealthValues[1],
                            adjustedHealthValues[1]
                        },
                        LineSmoothness = 0, // Разброс данных на графике
                        StrokeThickness = 2, // Толщина линии
                        PointGeometry = null, // Если хотите убрать треугольники на линии
                        Fill = System.Windows.Media.Brushes.Transparent, // Если хотите убрать фоновое окрашивание под линиями
                        Stroke = Brushes.Blue
                    },
                    new LineSeries
                    {
                        Title = $"Работоспособность ({healthValues["Работоспособность"]*10} %)",
                        Values = new ChartValues<int>
                        {
                            adjustedHealthValues[2],
                            adjustedHealthValues[2],
                            adjustedHealthValues[2],
                            adjustedHealthValues[2],
                            adjustedHealthValues[2],
                            adjustedHealthValues[2],
                            adjustedHealthValues[2]
                        },
                        LineSmoothness = 0, // Разброс данных на графике
                        StrokeThickness = 2, // Толщина линии
                        PointGeometry = null, // Если хотите убрать треугольники на линии
                        Fill = System.Windows.Media.Brushes.Transparent, // Если хотите убрать фоновое окрашивание под линиями
                        Stroke = Brushes.Yellow
                    },
                    new LineSeries
                    {
                        Title = $"Удовлетворенность здоровьем ({healthValues["Удовлетворенность здоровьем"]*10} %)",
                        Values = new ChartValues<int>
                        {
                            adjustedHealthValues[3],
                            adjustedHealthValues[3],
                            adjustedHealthValues[3],
                            adjustedHealthValues[3],
                            adjustedHealthValues[3],
                            adjustedHealthValues[3],
                            adjustedHealthValues[3]
                        },
                        LineSmoothness = 0, // Разброс данных на графике
                        StrokeThickness = 2, // Толщина линии
                        PointGeometry = null, // Если хотите убрать треугольники на линии
                        Fill = System.Windows.Media.Brushes.Transparent, // Если хотите убрать фоновое окрашивание под линиями
                        Stroke = Brushes.LightGreen
                    },

                };
                // The axis is rebuilt with the Russian names of the seven columns, in the same
                // order as the column values.
                EmotionBarChart.AxisX.Clear();
                EmotionBarChart.AxisX.Add(new LiveCharts.Wpf.Axis
                {
                    Title = "\nЭмоции",
                    Labels = new[] { "Страх", "Грусть", "Злость", "Радость", "Удивление", "Безразличие", "Раздражение" }
                });



            }
            catch
            {
                // Если графики не загрузились
            }

            // Заполнение поля отображения результатов над диаграммой
            ResultHealthText.Inlines.Clear();
            // Written outside any try, so a missing health key here throws even if the charts were
            // drawn. Each label uses the same colour as its line in the bar chart, with the values
            // in black, though the labels come in a different order from the lines.
            ResultHealthText.Inlines.Add(new Run("Удовлетворенность здоровьем") { Foreground = System.Windows.Media.Brushes.LightGreen });
            ResultHealthText.Inlines.Add(new Run(": " + healthValues["Удовлетворенность здоровьем"].ToString() + " из 10, ") { Foreground = System.Windows.Media.Brushes.Black });
            ResultHealthText.Inlines.Add(new Run("Настроение") { Foreground = System.Windows.Media.Brushes.Orange });             // Настроение
            ResultHealthText.Inlines.Add(new Run(": " + healthValues["Настроение"].ToString() + " из 10, ") { Foreground = System.Windows.Media.Brushes.Black });
            ResultHealthText.Inlines.Add(new Run("Самочувствие") { Foreground = System.Windows.Media.Brushes.Blue });             // Самочувствие
            ResultHealthText.Inlines.Add(new Run(": " + healthValues["Самочувствие"].ToString() + " из 10, ") { Foreground = System.Windows.Media.Brushes.Black });
            ResultHealthText.Inlines.Add(new Run("Работоспособность") { Foreground = System.Windows.Media.Brushes.Yellow });         // Работоспособность
            ResultHealthText.Inlines.Add(new Run(": " + healthValues["Работоспособность"].ToString() + " из 10") { Foreground = System.Windows.Media.Brushes.Black });

        }


        /// <summary>
        /// Fills ResultsDateComboBox with the user's distinct session timestamps, newest first,
        /// appending them after any items already in the box.
        /// </summary>
        private void LoadResultsDates()
        {
            // DISTINCT collapses several rows saved at the same timestamp into one entry;
            // LoadResultsByDate later loads all of them.
            string query = "SELECT DISTINCT created_at FROM result WHERE patient_id = @patient_id ORDER BY created_at DESC";
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@patient_id", UserSession.UserId);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // DateTime.Parse uses the current culture and throws on text it cannot
                            // read. Reformatting gives every entry the same yyyy-MM-dd HH:mm:ss
                            // form that LoadResultsByDate later matches against.
                            DateTime date = DateTime.Parse(reader["created_at"].ToString());
                            string formattedDate = date.ToString("yyyy-MM-dd HH:mm:ss");
                            ResultsDateComboBox.Items.Add(formattedDate);
                        }
                        
                        // The count includes items that were in the box before the loop, so a
                        // total above eight is taken to mean at least one timestamp was added.
                        // Index 0 is the first item in the list, which comes before every appended
                        // timestamp.
                        if (ResultsDateComboBox.Items.Count > 8)      // 7 + дата
                        {
                            ResultsDateComboBox.SelectedIndex = 0;
                            EmotionBarChart.Visibility = Visibility.Visible;
                            ResultTextBox.Visibility = Visibility.Hidden;
                            ResultTextBox.Text = "";
                        }
                        else
                        {
                            // With too few items the box is emptied completely, including anything
                            // present before the loop, and left with a single placeholder string.
                            // Selecting that string leads to the date branch of the selection
                            // handler.
                            ResultsDateComboBox.Items.Clear();
                            ResultsDateComboBox.Items.Add("У пациента нет записанных результатов");
                            ResultsDateComboBox.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the trend for one emotion over the user's sessions, oldest first. Each entry
        /// holds the four health ratings scaled by ten plus the chosen emotion's score under its
        /// English key. Sessions whose emotions lack that key are left out entirely, so they get no
        /// label on the date axis.
        /// </summary>
        private List<(string Date, Dictionary<string, int> Values)> GetEmotionValuesFromDatabase(string emotion, int userId)
        {
            var emotionValues = new List<(string Date, Dictionary<string, int> Values)>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                string query = "SELECT seanse, emotions, created_at, health FROM result WHERE patient_id = @patient_id ORDER BY created_at";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@patient_id", userId);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column 2 is created_at. The session timestamp becomes the X-axis
                            // label.
                            string date = reader.GetString(2);
                            // Emotions go through ParseEmotionsManually, which yields doubles,
                            // while health is read with Json.NET as int values.
                            string emotionsJson = reader.GetString(1);

                            var emotions = ParseEmotionsManually(emotionsJson);

                            string healthJson = reader["health"].ToString();
                            Dictionary<string, int> healthData = JsonConvert.DeserializeObject<Dictionary<string, int>>(healthJson);


                            if (emotions.ContainsKey(emotion))
                            {
                                // Ratings are multiplied by ten so the ratings and the emotion
                                // score are drawn against one axis; a rating of 8 becomes 80.
                                // ToList takes a copy of the keys before their values are
                                // overwritten.
                                foreach (var key in healthData.Keys.ToList())
                                    healthData[key] = healthData[key] * 10;
                                // The cast truncates the double score, so 57.9 becomes 57. Add
                                // throws if the health JSON already has a key equal to the emotion
                                // key.
                                healthData.Add(emotion, (int)emotions[emotion]);
                                emotionValues.Add((date, healthData));
                            }
                        }
                    }
                }
            }

            // The list is empty when no session contains the emotion, and the chart then gets an
            // axis with no labels.
            return emotionValues;
        }

        /// <summary>
        /// Builds the all-emotions trend: one entry per session, oldest first, pairing created_at
        /// with every parsed emotion score. A row that throws while parsing is reported in a
        /// message box and skipped, and the remaining rows still load.
        /// </summary>
        private List<(string Date, Dictionary<string, double> Values)> GetAllEmotionsValuesFromDatabase(int userId)
        {
            var allEmotionValues = new List<(string Date, Dictionary<string, double> Values)>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                string query = "SELECT seanse, emotions, created_at FROM result WHERE patient_id = @patient_id ORDER BY created_at";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@patient_id", userId);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string date = reader.GetString(2);
                            string emotionsJson = reader.GetString(1);
                            try
                            {
                                var emotions = ParseEmotionsManually(emotionsJson);
                                allEmotionValues.Add((date, emotions));
                            }
                            catch (JsonException ex)
                            {
                                MessageBox.Show("Ошибка десериализации JSON: " + ex.Message);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Произошла ошибка: " + ex.Message);
                            }
                        }
                    }
                }
            }

            return allEmotionValues;
        }

        // Метод для ручной парсинга эмоций в json формате
        private Dictionary<string, double> ParseEmotionsManually(string emotionsJson)
        {
            // Инициализируем словарь для хранения результатов
            Dictionary<string, double> emotions = new Dictionary<string, double>();

            // Убираем фигурные скобки из строки, чтобы работать только с парами "эмоция: значение"
            emotionsJson = emotionsJson.Trim('{', '}');

            // Разбиваем строку на пары эмоция-значение
            string[] pairs = emotionsJson.Split(',');

            // Works only on a flat object. Splitting on commas and then colons means a nested
            // object, an array, or a key containing ',' or ':' produces pieces that are skipped or
            // misread. For example, {"fear": 12, "anger": 3} yields fear=12 and anger=3. Values go
            // through double.TryParse with the current culture, which accepts the leading space. A
            // quoted or unparsable value is dropped, and a repeated key keeps its last value.
            foreach (var pair in pairs)
            {
                // Разделяем каждую пару на ключ и значение
                string[] keyValue = pair.Split(':');

                // A piece without exactly one colon is ignored. An example is the lone empty piece
                // left by "{}", which makes the result an empty dictionary.
                if (keyValue.Length == 2)
                {
                    //Убираем пробелы и кавычки из названия эмоции
                    string emotion = keyValue[0].Trim(' ', '"');
                    //Пробуем преобразовать значение эмоции в число
                    if (double.TryParse(keyValue[1], out double value))
                    {
                        //Добавляем эмоцию и её значение в словарь
                        emotions[emotion] = value;
                    }
                }
            }

            return emotions; //Возвращаем отпаршенный словарь
        }


        

        /// <summary>
        /// General trend drawer: clears the bar chart, sets one axis label per session date, then
        /// adds either one line per entry of allEmotions or a single line for the combo's current
        /// item. In the single branch the key is the item's displayed text. The selected item must
        /// therefore be a ComboBoxItem, and the values must be keyed by that same text; a session
        /// lacking the key plots 0.
        /// </summary>
        private void UpdateChart(List<(string Date, Dictionary<string, double> Values)> emotionValues, bool showAllEmotions)
        {
            EmotionBarChart.Series.Clear();    // Очистка

            EmotionBarChart.AxisX.Clear();    // Очистка

            // Создание массива дат
            string[] labels = emotionValues.Select(ev => ev.Date).ToArray();

            // Добавление оси с датами 
            EmotionBarChart.AxisX.Add(new LiveCharts.Wpf.Axis
            {
                Title = "Сеансы",
                Labels = labels
            });

            // Добавление серии данных для построения линий эмоций
            if (showAllEmotions)    // При выбрать "Всё"
            {
                foreach (var emotion in allEmotions)
                {
                    var values = new ChartValues<double>(emotionValues.Select(ev => ev.Values.ContainsKey(emotion) ? ev.Values[emotion] : 0));

                    var lineSeries = new LineSeries    // Создание линии на графике
                    {
                        Title = emotionTitles[emotion],
                        Values = values
                    }; // Конец добавления линий

                    EmotionBarChart.Series.Add(lineSeries);
                }
            }
            else    // При выборе одной эмоции
            {
                // Добавление серии данных для построения линий эмоций
                // Обновление линии только для выбранной эмоции
                var selectedItem = ResultsDateComboBox.SelectedItem as ComboBoxItem;
                string selectedEmotion = selectedItem.Content.ToString();

                var values = new ChartValues<double>(emotionValues.Select(ev => ev.Values.ContainsKey(selectedEmotion) ? ev.Values[selectedEmotion] : 0));

                var lineSeries = new LineSeries
                {
                    Title = selectedEmotion,
                    Values = values
                }; // Конец добавления линий

                // Добавление серии линий на график
                EmotionBarChart.Series.Add(lineSeries);
            }
            

            // Очистка полей отображения результатов над диаграммой
            ResultDescriptionText.Text = "";
            ResultHealthText.Text = "";

        }

        // при выборе только одной эмоции
        private void UpdateChartSingleEmotion(List<(string Date, Dictionary<string, int> Values)> emotionValues, string selectedEmotion, string selectedEmotionKey)
        {
            // Фиксация столбчатой диаграммы
            EmotionBarChart.Visibility = Visibility.Visible;
            // Trend views use only the bar chart, so the pie chart, toggle and text box are hidden
            // whatever state DrawPlot left them in.
            EmotionPieChart.Visibility = Visibility.Collapsed;
            ToggleButton.Visibility = Visibility.Hidden;
            ResultTextBox.Visibility = Visibility.Hidden;
            ResultTextBox.Text = "";

            // Очищаем предыдущие данные
            EmotionBarChart.Series.Clear();    
            EmotionBarChart.AxisX.Clear();

            // Создание массива дат
            string[] labels = emotionValues.Select(ev => ev.Date).ToArray();

            // Добавление оси с датами
            EmotionBarChart.AxisX.Add(new LiveCharts.Wpf.Axis
            {
                Title = "Сеансы",
                Labels = labels
            });

            // Добавление серии данных для построения линий эмоций
            // Обновление линии только для выбранной эмоции
            var values = new ChartValues<int>(emotionValues.Select(ev => ev.Values.ContainsKey(selectedEmotionKey) ? ev.Values[selectedEmotionKey] : 0));

            // The emotion is drawn as one line titled with its Russian name, while its values are
            // read by the English key that GetEmotionValuesFromDatabase stored.
            var lineSeries = new LineSeries
            {
                Title = selectedEmotion,
                Values = values
            }; // Конец добавления линии
            EmotionBarChart.Series.Add(lineSeries);


            // Добавляем линии для состояний
            string[] healthStates = { "Настроение", "Самочувствие", "Работоспособность", "Удовлетворенность здоровьем" };
            foreach (var state in healthStates)
            {
                // Each health state becomes a column series beside the emotion line, with one
                // column per session. Because the ratings were scaled by ten when loaded, a rating
                // of 7 stands at 70, and a missing state plots 0. values gets a new collection
                // here, so the line above keeps its own.
                values = new ChartValues<int>(emotionValues.Select(ev => ev.Values.ContainsKey(state) ? ev.Values[state] : 0));
                var stateSeries = new ColumnSeries
                {
                    Title = state,
                    Values = values
                }; // Конец добавления столбиков состояния

                EmotionBarChart.Series.Add(stateSeries);
            }

            // Очистка текстовых полей
            ResultDescriptionText.Text = "";
            ResultHealthText.Text = "";
        }

        // при выборе всего изобилия
        private void UpdateChartAllEmotions(List<(string Date, Dictionary<string, double> Values)> emotionValues)
        {
            // Фиксация столбчатой диаграммы
            EmotionBarChart.Visibility = Visibility.Visible;
            // Same visibility reset as the single-emotion view. The toggle is hidden because it
            // only switches between the two charts DrawPlot fills.
            EmotionPieChart.Visibility = Visibility.Collapsed;
            ToggleButton.Visibility = Visibility.Hidden;
            ResultTextBox.Visibility = Visibility.Hidden;
            ResultTextBox.Text = "";

            EmotionBarChart.Series.Clear();
            EmotionBarChart.AxisX.Clear();

            // Создание массива дат
            string[] labels = emotionValues.Select(ev => ev.Date).ToArray();

            // Добавление оси с датами 
            EmotionBarChart.AxisX.Add(new LiveCharts.Wpf.Axis
            {
                Title = "Сеансы",
                Labels = labels
            });

            // One line per emotion in allEmotions order, titled in Russian, with one point per
            // session. A session whose parsed JSON lacks an emotion contributes 0, so every line
            // stays aligned with the date labels.
            foreach (var emotion in allEmotions)
            {
                var values = new ChartValues<double>(emotionValues.Select(ev => ev.Values.ContainsKey(emotion) ? ev.Values[emotion] : 0));

                var lineSeries = new LineSeries   // Создание линии на графике
                {
                    Title = emotionTitles[emotion],
                    Values = values
                };
                EmotionBarChart.Series.Add(lineSeries);
            } // Конец добавления линии

            // Очистка текстовых полей
            ResultDescriptionText.Text = "";
            ResultHealthText.Text = "";
        }

        /// <summary>
        /// Maps an emotion key to a slice colour, ignoring case; ToLower uses the current culture.
        /// Any key not listed here, Russian names included, gets black.
        /// </summary>
        private System.Windows.Media.Brush GetColorForEmotion(string emotion)
        {
            // Преобразование строки эмоций в нижний регистр для сравнения
            switch (emotion.ToLower())
            {
                case "anger":
                    return System.Windows.Media.Brushes.Red;
                case "disgust":
                    return System.Windows.Media.Brushes.Green;
                case "fear":
                    return System.Windows.Media.Brushes.Purple;
                case "happiness":
                    return System.Windows.Media.Brushes.Yellow;
                case "sadness":
                    return System.Windows.Media.Brushes.Blue;
                case "surprise":
                    return System.Windows.Media.Brushes.Orange;
                case "neutral":
                    return System.Windows.Media.Brushes.Gray;
                case "contempt":
                    return System.Windows.Media.Brushes.Brown;
                default:
                    return System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Only swaps visibility. The pie chart shows whatever DrawPlot last put in it, and nothing
        /// is redrawn here.
        /// </summary>
        private void ToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // Действия при включенном состоянии
            EmotionBarChart.Visibility = Visibility.Collapsed;
            EmotionPieChart.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Mirror of the Checked handler: brings the bar chart back and hides the pie without
        /// redrawing either.
        /// </summary>
        private void ToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            // Действия при выключенном состоянии
            EmotionBarChart.Visibility = Visibility.Visible;
            EmotionPieChart.Visibility = Visibility.Collapsed;

        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }
    }
}
