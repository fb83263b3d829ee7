/*
 * Runs an emotion-recognition session in a WPF window. After the user starts the test, a camera
 * opens and each grabbed frame is shrunk to a 64x64 grayscale blob and scored by an ONNX network.
 * The softmax results become per-frame percentages for a pie chart and running totals per emotion.
 * When a heart-rate watch is paired over Bluetooth LE, its pre-test average pulse decides which
 * emotions may count. Ending the test, by button or by an optional timer, stops the camera, frees
 * the network and unlocks a results view with a bar chart and a liked or not-liked verdict. Those
 * results and the four self-rated health scales can be written to a local SQLite file and through
 * a health repository, while the frame handler and the stop paths share the capture and network
 * under one lock.
 */
namespace TestConnectAI
{
    using InTheHand.Bluetooth;
    using LiveCharts;
    using LiveCharts.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Dnn = global::Emgu.CV.Dnn;

    /// <summary>
    /// Main Window for the application, handling emotion recognition using the Emgu CV wrapper.
    /// </summary>
    public partial class ChartConnectAI : Window
    {
        /// <summary>
        /// Opened by StartCapture on the first camera index that works, and set back to null by
        /// StopCapture. ProcessFrame checks it for null under frameLock before each use.
        /// </summary>
        private Emgu.CV.VideoCapture _capture;
        /// <summary>
        /// Holds the four self-rated scales that the save reads. The constructor loads it for the
        /// current user, and bindings reach it through the window's DataContext.
        /// </summary>
        public MainViewModel MainViewModel { get; set; }

        private int iterationCount;
        /// <summary>
        /// The order must match the model's output positions, because score i is read as
        /// emotionTable[i]. RunModel also sizes its output copy from this length (8).
        /// </summary>
        private readonly string[] emotionTable = { "neutral", "happiness", "surprise", "sadness", "anger", "disgust", "fear", "contempt" };
        /// <summary>
        /// Loaded anew each time a test starts and disposed by ReleaseNet.
        /// </summary>
        private Emgu.CV.Dnn.Net _net;
        /// <summary>
        /// Held while a frame uses _capture or _net, and while StopCapture and ReleaseNet release
        /// them.
        /// </summary>
        private readonly object frameLock = new object();

        private string mostFrequentEmotionAt50 = string.Empty;
        /// <summary>
        /// Set at the end of the test to the key with the highest per-frame count from the last
        /// processed frame.
        /// </summary>
        string lastEmotion = string.Empty;
        /// <summary>
        /// Holds per-frame percentages only. Postprocess zeroes every entry at the start of each
        /// frame and then fills in that frame's shares, so this shows the latest frame rather than
        /// a running tally.
        /// </summary>
        private Dictionary<string, int> emotionCounts = new Dictionary<string, int>
        {
            { "neutral", 0 },
            { "happiness", 0 },
            { "surprise", 0 },
            { "sadness", 0 },
            { "anger", 0 },
            { "disgust", 0 },
            { "fear", 0 },
            { "contempt", 0 }
        };
        /// <summary>
        /// Running total for the whole session: each counted frame adds its raw probability (0 to
        /// 1) to the emotion's entry, so 40 frames at 0.5 happiness give 20. The results chart, the
        /// verdict and the saved JSON all read from it.
        /// </summary>
        Dictionary<string, double> emotionSave = new Dictionary<string, double>
            {
                { "neutral", 0 },
                { "happiness", 0 },
                { "surprise", 0 },
                { "sadness", 0 },
                { "anger", 0 },
                { "disgust", 0 },
                { "fear", 0 },
                { "contempt", 0 }
            };

        /// <summary>
        /// Self-ratings copied from the view model at save time. Each defaults to 1 when nothing on
        /// its scale is selected.
        /// </summary>
        Dictionary<string, int> health = new Dictionary<string, int>
            {
                { "Удовлетворенность здоровьем", 1 },
                { "Настроение", 1 },
                { "Самочувствие", 1 },
                { "Работоспособность", 1 }
            };
        /// <summary>
        /// Latest pulse from the watch. bpmLast keeps the reading before it, so Postprocess can
        /// measure the jump between two readings.
        /// </summary>
        private int bpm = 0;
        private int bpmLast = 0;
        /// <summary>
        /// bpmSum and bpmCounter build the baseline bpmAvg from readings taken before the test
        /// starts. bpmAvgStop freezes the baseline once the start button is pressed.
        /// </summary>
        private double bpmSum = 0;
        private double bpmAvg = 0;
        private int bpmCounter = 0;
        private bool bpmAvgStop = false;

        /// <summary>
        /// Both stay null until ConnectWatch gets a device. A non-null device switches Postprocess
        /// to its heart-rate-gated path.
        /// </summary>
        BluetoothDevice device;
        RemoteGattServer gatt;

        public ChartConnectAI()
        {
            InitializeComponent();
            MainViewModel = new MainViewModel();
            DataContext = this;
            // DataContext is the window itself, so bindings reach the scales through the
            // MainViewModel property. The data is loaded for the user held in UserSession.
            MainViewModel.LoadData(UserSession.UserId);
            // The banner with the rating scales is already open when the window appears.
            BannerPopup.IsOpen = true;

            // The 5-second interval is only a default. StartTestButton_Click replaces it with the
            // user's minutes before starting the timer.
            restartTimer = new DispatcherTimer();
            restartTimer.Interval = TimeSpan.FromSeconds(5);
            restartTimer.Tick += RestartTimer_Tick;
        }

        /// <summary>
        /// Завершает тестирование по истечении заданного времени
        /// </summary>
        private void RestartTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick fires only once. The click handler then finds the button
            // in its finish state and ends the session, provided capture had started.
            restartTimer.Stop();
            StartTestButton_Click(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Static, so every instance of this window shares it. ProcessFrame clears it whenever the
        /// preview window is null.
        /// </summary>
        public static bool showCapture = false;
        private CameraCapture _cameraCaptureWindow;
        private DispatcherTimer restartTimer;
        string _video;
        /// <summary>
        /// _video and _seanse are set by PlayMedia. _description holds the verdict text from
        /// DetermineVideoFeedback and is stored as main_emotion on save.
        /// </summary>
        string _seanse;
        string _description;

        private void SampleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The placeholder shows only while the minutes box is empty or whitespace.
            if (string.IsNullOrWhiteSpace(SampleTextBox.Text))
            {
                PlaceholderTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                PlaceholderTextBlock.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Устанавливает позицию и размер окна.
        /// </summary>
        private void SetWindowPositionAndSize()
        {
            try
            {
                // Получение текущего размера экрана
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                // Установка размера и позиции окна
                this.Width = screenWidth / 2;
                this.Height = screenHeight / 2;
                this.Left = screenWidth - this.Width;
                this.Top = screenHeight - this.Height;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка установки позиции и размера окна: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Загружает модель нейросети для распознавания эмоций.
        /// </summary>
        private void LoadNetwork()
        {
            try
            {
                // The model file is expected next to the executable.
                var modelPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "emotion13.onnx");
                _net = Emgu.CV.Dnn.DnnInvoke.ReadNetFromONNX(modelPath);
                // A read that yields an empty network is turned into an exception, so it takes the
                // same path as a failed read.
                if (_net.Empty)
                {
                    throw new Exception("Не удалось загрузить модель ONNX.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                // Rethrown after the message so that StartTestButton_Click's catch closes the
                // window instead of starting capture without a model.
                throw;
            }
        }

        /// <summary>
        /// Set by presetMediaData and read by PlayMedia.
        /// </summary>
        string mediaPath = "";
        string name = "";
        string mediaType = "";

        /// <summary>
        /// Stores what PlayMedia will open. It has to be called before the test starts, because
        /// PlayMedia closes the window when the path is empty or the file does not exist.
        /// </summary>
        public void presetMediaData(string Path, string Name, string MediaType)
        {
            this.mediaPath = Path;
            this.name = Name;
            this.mediaType = MediaType;
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Restarting on end loops the media for as long as the session runs.
            PlayMedia();
        }

        private void PlayMedia()
        {
            try
            {
                if (!string.IsNullOrEmpty(mediaPath) && File.Exists(mediaPath))
                {
                    TitleText.Text = mediaType + ": " + name;
                    mediaElement.Source = new Uri(mediaPath);
                    mediaElement.Play();
                    _video = mediaPath;
                    _seanse = name;
                }
                else
                {
                    MessageBox.Show("Не удалось загрузить медиафайл. Проверьте путь к файлу.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка воспроизведения медиафайл: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        /// <summary>
        /// Обновляет круговую диаграмму эмоций на основе текущих результатов.
        /// </summary>
        private void UpdatePieChart()
        {
            try
            {
                // Percentages are recomputed from whatever emotionCounts holds: counts of
                // happiness 66 and surprise 33 give slices of 66.67% and 33.33%. A zero total
                // gives 0 everywhere instead of dividing by zero.
                int totalEmotionDetections = emotionCounts.Values.Sum();

                foreach (var kvp in emotionCounts)
                {
                    // Series are matched by title, one per emotion key.
                    var existingSeries = EmotionPieChart.Series
                        .OfType<PieSeries>()
                        .FirstOrDefault(s => s.Title == kvp.Key);

                    double percentage = totalEmotionDetections > 0 ? (kvp.Value / (double)totalEmotionDetections) * 100 : 0;

                    // An existing slice is updated in place even when its share drops to 0, so a
                    // slice once added stays in the chart.
                    if (existingSeries != null)
                    {
                        existingSeries.Values[0] = percentage;
                    }
                    else
                    {
                        // A new slice is created only for a positive share.
                        if (percentage > 0)
                        {
                            var pieSeries = new PieSeries
                            {
                                Title = kvp.Key,
                                Values = new ChartValues<double> { percentage },
                                DataLabels = true,
                                LabelPoint = chartPoint => string.Format("{0}: {1:F2}%", kvp.Key, chartPoint.Y),
                                Fill = GetColorForEmotion(kvp.Key),
                                Foreground = Brushes.Black,
                                FontSize = 16,
                                LabelPosition = PieLabelPosition.OutsideSlice
                            };
                            EmotionPieChart.Series.Add(pieSeries);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка обновления круговой диаграммы: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void OnBannerButtonClick(object sender, RoutedEventArgs e)
        {
            BannerPopup.IsOpen = !BannerPopup.IsOpen;
        }

        private void BannerPopup_Closed(object sender, EventArgs e)
        {
            try
            {
                // Reads the four selections, falling back to 1 when a scale has none. Any
                // exception is swallowed.
                int scaleSatisfaction = this.MainViewModel.HealthSatisfactionScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
                int scaleMood = this.MainViewModel.MoodScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
                int scaleWellbeing = this.MainViewModel.WellbeingScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
                int scaleProductivity = this.MainViewModel.ProductivityScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Looks up a record for today's date, formatted yyyy-MM-dd. It overwrites that record's
        /// four scales when the lookup finds one, and otherwise inserts a new record.
        /// </summary>
        private void SaveOrUpdateHealthRecord(int userId, int scaleSatisfaction, int scaleMood, int scaleWellbeing, int scaleProductivity)
        {
            string currentDate = DateTime.Now.ToString("yyyy-MM-dd");

            var healthRepo = new HealthRepository("Host=localhost;Username=postgres;Password=<password>;Database=psycho");

            var existingRecord = healthRepo.GetHealthRecordByDate(userId, currentDate);
            if (existingRecord != null)
            {
                existingRecord.ScaleSatisfaction = scaleSatisfaction;
                existingRecord.ScaleMood = scaleMood;
                existingRecord.ScaleWellbeing = scaleWellbeing;
                existingRecord.ScaleProductivity = scaleProductivity;
                healthRepo.UpdateHealthRecord(existingRecord);
            }
            else
            {
                var newRecord = new HealthRecord
                {
                    UserId = userId,
                    DateAt = currentDate,
                    ScaleSatisfaction = scaleSatisfaction,
                    ScaleMood = scaleMood,
                    ScaleWellbeing = scaleWellbeing,
                    ScaleProductivity = scaleProductivity
                };
                healthRepo.InsertHealthRecord(newRecord);
            }
        }

        /// <summary>
        /// Возвращает цвет для заданной эмоции.
        /// </summary>
        /// <param name="emotion">Название эмоции</param>
        /// <returns>Цвет, соответствующий эмоции</returns>
        private Brush GetColorForEmotion(string emotion)
        {
            // Matching ignores case through ToLower. Any name outside the eight emotions falls
            // back to black.
            switch (emotion.ToLower())
            {
                case "anger": return Brushes.Red;
                case "disgust": return Brushes.Green;
                case "fear": return Brushes.Purple;
                case "happiness": return Brushes.Yellow;
                case "sadness": return Brushes.Blue;
                case "surprise": return Brushes.Orange;
                case "neutral": return Brushes.Gray;
                case "contempt": return Brushes.Brown;
                default: return Brushes.Black;
            }
        }

        /// <summary>
        /// Set once a camera opens. The finish branch of StartTestButton_Click requires it.
        /// </summary>
        private bool contentStarted = false;

        /// <summary>
        /// Запускает видеозахват с камеры и подключает обработчик событий для обработки каждого кадра.
        /// </summary>
        private void StartCapture()
        {
            try
            {
                bool cameraFound = false;
                // Tries camera indexes 0 to 5 in order and keeps the first that opens. Each
                // VideoCapture that fails to open is disposed before the next index is tried.
                for (int i = 0; i <= 5; i++)
                {
                    _capture = new Emgu.CV.VideoCapture(i);
                    if (_capture.IsOpened)
                    {
                        // The handler is attached before Start, so no grabbed frame reaches the
                        // capture without it.
                        _capture.ImageGrabbed += ProcessFrame;
                        _capture.Start();
                        cameraFound = true;
                        contentStarted = true;
                        break;
                    }
                    else
                    {
                        _capture.Dispose();
                    }
                }
                // When none of the six indexes opens, the session cannot run and the window
                // closes.
                if (!cameraFound)
                {
                    MessageBox.Show("Не удалось найти доступную камеру. Проверьте подключение и перезапустите сеанс", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка запуска видеозахвата: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        /// <summary>
        /// Обрабатывает каждый кадр, захваченный с камеры.
        /// </summary>
        private void ProcessFrame(object sender, EventArgs e)
        {
            // A new Mat is created for each grabbed frame and released when the frame is done.
            // Errors are shown in a message box and the capture keeps running.
            try
            {
                using Emgu.CV.Mat frame = new Emgu.CV.Mat();
                // A frame that comes after StopCapture or ReleaseNet has nothing to work with and
                // is dropped.
                lock (frameLock)
                {
                    // Retrieve runs under the lock, so StopCapture cannot dispose the capture in
                    // the middle of a read.
                    if (_capture == null) return;
                    _capture.Retrieve(frame);
                }

                // An empty Mat, as when no frame was ready, is skipped.
                if (frame != null && !frame.IsEmpty)
                {
                    // The preview gets its bitmap through Dispatcher.Invoke so the control is set
                    // on its own thread. This happens before preprocessing, which converts the
                    // frame in place.
                    if (showCapture && (_cameraCaptureWindow != null))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _cameraCaptureWindow.CameraFrame = BitmapSourceConvert.ToBitmapSource(frame);
                        });
                    }
                    else showCapture = false;
                    using Emgu.CV.Mat preprocessedImage = PreprocessImage(frame);
                    // The blob is built outside the lock and only the network call is held under
                    // it. A network released in between leaves the frame unscored.
                    float[] scores;
                    lock (frameLock)
                    {
                        if (_net == null) return;
                        scores = RunModel(preprocessedImage);
                    }
                    // Postprocess updates the counters and the chart from these raw scores.
                    Postprocess(scores);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка обработки кадра: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Предобрабатывает изображение для подачи в нейросеть.
        /// </summary>
        /// <param name="frame">Кадр с камеры</param>
        /// <returns>Предобработанное изображение</returns>
        private Emgu.CV.Mat PreprocessImage(Emgu.CV.Mat frame)
        {
            try
            {
                // Конвертируем изображение в оттенки серого и изменяем размер
                Emgu.CV.CvInvoke.CvtColor(frame, frame, Emgu.CV.CvEnum.ColorConversion.Bgr2Gray);
                Emgu.CV.CvInvoke.Resize(frame, frame, new System.Drawing.Size(64, 64));

                // Преобразуем изображение в бинарный формат для подачи в нейросеть
                Emgu.CV.Mat blob = Dnn.DnnInvoke.BlobFromImage(frame, 1.0, new System.Drawing.Size(64, 64));

                return blob;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка предварительной обработки изображения: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        /// <summary>
        /// Выполняет предсказание модели на предобработанном изображении.
        /// </summary>
        /// <param name="preprocessedImage">Предобработанное изображение</param>
        /// <returns>Массив с вероятностями для каждой эмоции</returns>
        private float[] RunModel(Emgu.CV.Mat preprocessedImage)
        {
            try
            {
                // Устанавливаем изображение в качестве входных данных для модели
                _net.SetInput(preprocessedImage);

                // Получаем выходные данные модели
                using Emgu.CV.Mat output = _net.Forward();

                // Конвертируем выходные данные в массив значений
                float[] scores = new float[emotionTable.Length];
                // Copies eight floats, one per emotionTable entry, in the model's output order.
                output.CopyTo(scores);

                return scores;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка выполнения модели: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        /// <summary>
        /// Применяет функцию Softmax для преобразования логитов в вероятности.
        /// </summary>
        /// <param name="scores">Логиты, выход из последнего слоя нейронной сети</param>
        /// <returns>Вероятности</returns>
        private float[] Softmax(float[] scores)
        {
            try
            {
                // Subtracting the maximum before Exp keeps every exponent at or below zero, so
                // large logits cannot overflow, and it leaves the result unchanged. For scores {2,
                // 1, 0} the exponentials are 1, 0.368 and 0.135 with a sum of 1.503, giving about
                // 0.665, 0.245 and 0.090.
                float max = scores.Max();
                float sum = 0;
                for (int i = 0; i < scores.Length; i++)
                {
                    sum += (float)Math.Exp(scores[i] - max);
                }

                float[] probabilities = new float[scores.Length];
                for (int i = 0; i < scores.Length; i++)
                {
                    probabilities[i] = (float)Math.Exp(scores[i] - max) / sum;
                }
                return probabilities;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка вычисления Softmax: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        private void UpdateEmotionListView()
        {
        }

        /// <summary>
        /// Обрабатывает выход нейронной сети для получения строкового результата.
        /// </summary>
        /// <param name="scores">Логиты, выход из последнего слоя нейронной сети.</param>
        /// <returns>Строковое представление эмоции</returns>
        private string Postprocess(float[] scores)
        {
            string currentEmotion;
            try
            {
                // The counters are rebuilt from this frame's probabilities alone.
                var probabilities = Softmax(scores);

                // Очистка предыдущих значений
                foreach (var key in emotionCounts.Keys.ToList())
                {
                    emotionCounts[key] = 0;
                }

                // Only probabilities above 1% are recorded. A probability of 0.456 becomes a count
                // of 45 (truncated) and adds 0.456 to the running total.
                float threshold = 0.01f;
                for (int i = 0; i < probabilities.Length; i++)
                {
                    if (probabilities[i] > threshold)
                    {
                        string emotionName = emotionTable[i];

                        // With a watch paired, each emotion counts only if the pulse fits its rule
                        // against the baseline bpmAvg. Without a watch, every emotion above the
                        // threshold counts.
                        if (device != null)
                        {
                            switch (emotionName)
                            {
                                case "fear":
                                    // Heart-rate gates only apply while a watch is paired. bpmAvg
                                    // is the mean of readings taken before the test started.
                                    // Fear counts only if the pulse is at least 7% above the
                                    // baseline and jumped since the previous reading by more than
                                    // 10% of that baseline. With a baseline of 70, bpm must be at
                                    // least 74.9 and the jump more than 7.
                                    if (bpm >= bpmAvg*1.07 && Math.Abs(bpm-bpmLast) > bpmAvg*0.1)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                case "anger":
                                    // Anger counts only if bpm is between the baseline and 1.3
                                    // times it, and the last jump exceeds 6% of the baseline.
                                    if (bpm >= bpmAvg && bpm <= bpmAvg*1.3 && Math.Abs(bpm - bpmLast) > bpmAvg * 0.06)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                case "happiness":
                                    // Happiness needs a pulse within 90% to 115% of the baseline,
                                    // which is 63 to 80.5 for a baseline of 70.
                                    if (bpm >= bpmAvg * 0.9 && bpm <= bpmAvg * 1.15)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                case "sadness":
                                    // Sadness needs 80% to 100% of the baseline, which is 56 to 70
                                    // for a baseline of 70.
                                    if (bpm >= bpmAvg * 0.8 && bpm <= bpmAvg)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                case "neutral":
                                    // Neutral needs a pulse no higher than the baseline and a jump
                                    // under 10% of it.
                                    if (bpm <= bpmAvg && Math.Abs(bpm - bpmLast) < bpmAvg * 0.1)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                case "surprise":
                                    // Surprise has only an upper bound, 120% of the baseline.
                                    if (bpm <= bpmAvg * 1.2)
                                    {
                                        emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                        emotionSave[emotionName] += probabilities[i];
                                    }
                                    break;
                                // Disgust and contempt are not gated by the pulse.
                                case "disgust":
                                    emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                    emotionSave[emotionName] += probabilities[i];
                                    break;
                                case "contempt":
                                    emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                                    emotionSave[emotionName] += probabilities[i];
                                    break;
                            }
                        }
                        else
                        {
                            emotionCounts[emotionName] = (int)(probabilities[i] * 100);
                            emotionSave[emotionName] += probabilities[i];
                        }
                    }
                }
                // Without a watch, a neutral share under 65% is dropped and the other emotions are
                // rescaled to share 100 among themselves. With neutral 50, happiness 20 and
                // surprise 10, neutral becomes 0, the rest sum to 30, and the counts become 66 and
                // 33 after truncation.
                if((emotionCounts[emotionTable[0]] < 65) && (device == null))
                {
                    emotionCounts[emotionTable[0]] = 0;
                    // The neutral share added to the accumulated total on this frame is taken back
                    // out of it as well.
                    emotionSave[emotionTable[0]] -= probabilities[0] > threshold ? probabilities[0] : 0;

                    int userCounterWithoutNeutral = emotionCounts.Where(kv => kv.Key != "neutral").Sum(kv => kv.Value);

                    // A frame with no other emotion above the threshold leaves everything at 0 and
                    // skips the division.
                    if (userCounterWithoutNeutral > 0)
                    {
                        foreach (var key in emotionCounts.Keys.ToList())
                        {
                            if (key != "neutral")
                            {
                                emotionCounts[key] = (int)(((float)emotionCounts[key] / userCounterWithoutNeutral) * 100);
                            }
                        }
                    }
                }

                // Обновление диаграммы в UI потоке
                Dispatcher.Invoke(() =>
                {
                    // The chart belongs to the UI thread, so the update goes through the
                    // dispatcher and this call waits for it.
                    UpdatePieChart();
                });

                // Выбор наиболее вероятной эмоции
                int maxIndex = Array.IndexOf(probabilities, probabilities.Max());
                currentEmotion = emotionTable[maxIndex];
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка постобработки данных: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }

            return currentEmotion;
        }

        /// <summary>
        /// Останавливает видеозахват и детачит обработчик событий.
        /// </summary>
        private void StopCapture()
        {
            try
            {
                lock (frameLock)
                {
                    if (_capture != null)
                    {
                        // Detached before Stop, so no further frame reaches ProcessFrame through
                        // this capture. Setting it to null under the lock is what lets a frame
                        // already running see that the capture is gone.
                        _capture.ImageGrabbed -= ProcessFrame;
                        _capture.Stop();
                        _capture.Dispose();
                        _capture = null;
                    }
                }
                if (_cameraCaptureWindow != null)
                    _cameraCaptureWindow.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка остановки видеозахвата: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Освобождает ресурсы, занятые моделью нейросети.
        /// </summary>
        private void ReleaseNet()
        {
            try
            {
                lock (frameLock)
                {
                    // The null check and reset make a second call do nothing. This happens when a
                    // test has ended and the window later closes.
                    if (_net != null)
                    {
                        _net.Dispose();
                        _net = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка освобождения ресурсов модели: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes a flat JSON-like object such as {"a": 1, "b": 2}. The last two characters are
        /// trimmed to drop the trailing separator, an empty dictionary gives {}, and keys are
        /// written as they are, without escaping.
        /// </summary>
        private string SerializeEmotionSave(Dictionary<string, int> emotionSave)
        {
            var sb = new StringBuilder();
            sb.Append("{");
            foreach (var kvp in emotionSave)
            {
                sb.Append($"\"{kvp.Key}\": {kvp.Value}, ");
            }
            if (emotionSave.Count > 0)
            {
                sb.Length -= 2;  // Remove trailing comma and space
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Same format for the running totals, but each sum is truncated to an int, so 3.7 is
        /// written as 3.
        /// </summary>
        private string SerializeEmotionSave(Dictionary<string, double> emotionSave)
        {
            var sb = new StringBuilder();
            sb.Append("{");
            foreach (var kvp in emotionSave)
            {
                sb.Append($"\"{kvp.Key}\": {(int)kvp.Value}, ");
            }
            if (emotionSave.Count > 0)
            {
                sb.Length -= 2;  // Remove trailing comma and space
            }
            sb.Append("}");
            return sb.ToString();
        }
        private void saveResult()
        {
            // Reads the current scale selections at save time, using 1 when a scale has no
            // selection.
            health["Удовлетворенность здоровьем"] = this.MainViewModel.HealthSatisfactionScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
            health["Настроение"] = this.MainViewModel.MoodScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
            health["Самочувствие"] = this.MainViewModel.WellbeingScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
            health["Работоспособность"] = this.MainViewModel.ProductivityScale.FirstOrDefault(x => x.IsSelected)?.Value ?? 1;
            // The SQLite row stores the session name, both JSON strings, the verdict text and the
            // user id. The save button is disabled only after the insert succeeds, so a failed
            // save can be tried again.
            try
            {
                string emotionSaveJson = SerializeEmotionSave(emotionSave);
                string scaleJson = SerializeEmotionSave(health);
                string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // The database file is expected next to the executable.
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");
                string connectionString = $"Data Source={dbPath};Version=3;";

                string query = "INSERT INTO result (seanse, emotions, health, main_emotion, patient_id, created_at) VALUES (@seanse, @emotions, @health, @main_emotion, @patient_id, @created_at)";
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("seanse", _seanse);
                        command.Parameters.AddWithValue("emotions", emotionSaveJson);
                        command.Parameters.AddWithValue("health", scaleJson);
                        command.Parameters.AddWithValue("main_emotion", _description);
                        command.Parameters.AddWithValue("patient_id", UserSession.UserId);
                        command.Parameters.AddWithValue("created_at", currentDateTime);
                        command.ExecuteNonQuery();

                        SaveResultButton.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The scales are also sent through a HealthRepository with a full timestamp. Any
            // failure there is ignored and does not affect the SQLite save above.
            try
            {
                string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                var healthRepo = new HealthRepository("Host=localhost;Username=postgres;Password=<password>;Database=psycho");

                var newRecord = new HealthRecord
                {
                    UserId = UserSession.UserId,
                    DateAt = currentDateTime,
                    ScaleSatisfaction = health["Удовлетворенность здоровьем"],
                    ScaleMood = health["Настроение"],
                    ScaleWellbeing = health["Самочувствие"],
                    ScaleProductivity = health["Работоспособность"]
                };
                healthRepo.InsertHealthRecord(newRecord);
            }
            catch (Exception)
            {

            }
        }

        private void StartTestButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's text doubles as its state: the start text runs setup and the finish
            // text ends the session.
            if (StartTestButton.Content.ToString() == "Начать тестирование")
            {
                try
                {
                    StartTestButton.IsEnabled = false;
                    // Freezes the heart-rate baseline, so readings taken during the test no longer
                    // change bpmAvg.
                    bpmAvgStop = true;

                    // Проверяем, отмечен ли SampleCheckBox
                    if (SampleCheckBox.IsChecked.Value)
                    {
                        // Получение введенного значения
                        string inputText = SampleTextBox.Text;

                        int time;
                        // The box holds minutes: 5 becomes a 300-second timer that ends the test
                        // through RestartTimer_Tick. A non-number re-enables the button and
                        // returns before anything starts.
                        if (Int32.TryParse(inputText, out time))
                        {
                            restartTimer.Interval = TimeSpan.FromSeconds(time * 60);
                            restartTimer.Start();

                        }
                        else
                        {
                            MessageBox.Show("Введите корректное числовое значение.");
                            StartTestButton.IsEnabled = true;
                            return; // Прерываем выполнение метода, если введено некорректное значение
                        }
                    }
                    StartTestButton.Content = "Завершить тестирование"; // Меняем текст на кнопке
                    ResultButton.Content = "Результат"; // Меняем текст на кнопке
                    ResultButton.IsEnabled = false; // Деактивируем кнопку
                    // The network is loaded before capture starts delivering frames. A load
                    // failure throws to the catch below, which closes the window.
                    LoadNetwork();
                    StartCapture();
                    PlayMedia();
                    SampleCheckBox.Visibility = Visibility.Hidden;
                    SampleTextBox.Visibility = Visibility.Hidden;
                    PlaceholderTextBlock.Visibility = Visibility.Hidden;
                    StartTestButton.IsEnabled = true; // Активируем кнопку

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка инициализации: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
            }
            else if (StartTestButton.Content.ToString() == "Завершить тестирование" && contentStarted)
            {
                // The watch link is dropped and the pulse label hidden before the session is wound
                // down.
                if (gatt != null)
                {
                    gatt.Disconnect();
                    gatt = null;
                    BpmLabel.Visibility = Visibility.Hidden;
                }
                StartTestButton.IsEnabled = false; // Деактивируем кнопку
                StartTestButton.Foreground = new SolidColorBrush(Colors.Gray); // Меняем цвет шрифта
                // The dominant emotion is taken from the last frame's counters. On equal values
                // Aggregate keeps the later key in dictionary order.
                lastEmotion = emotionCounts.Aggregate((x, y) => x.Value > y.Value ? x : y).Key;

                // The start button is greyed out to show the session is finished.
                LinearGradientBrush initialButtonBackground = new LinearGradientBrush();
                initialButtonBackground.StartPoint = new Point(0, 0);
                initialButtonBackground.EndPoint = new Point(0, 1);
                initialButtonBackground.GradientStops.Add(new GradientStop(Colors.LightGray, 0));
                initialButtonBackground.GradientStops.Add(new GradientStop(Colors.DarkGray, 1));

                StartTestButton.Background = initialButtonBackground;
                StartTestButton.Foreground = new SolidColorBrush(Colors.Gray);
                StartTestButton.BorderBrush = new SolidColorBrush(Colors.Gray);

                ResultButton.IsEnabled = true;
                ResultButton.Foreground = new SolidColorBrush(Colors.Black);

                // The result button gets a style built in code: a gradient background, bold
                // 16-point text and a drop shadow. Its template's Border is named "border" so the
                // mouse-over trigger can target it by name.
                Style buttonStyle = new Style(typeof(Button));
                buttonStyle.Setters.Add(new Setter(Control.BackgroundProperty, new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = new GradientStopCollection
        {
            new GradientStop(Colors.White, 0),
            new GradientStop(Colors.LightGray, 1)
        }
                }));
                buttonStyle.Setters.Add(new Setter(Control.BorderBrushProperty, new SolidColorBrush(Colors.Gray)));
                buttonStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(2)));
                buttonStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(10, 5, 10, 5)));
                buttonStyle.Setters.Add(new Setter(Control.FontSizeProperty, 16.0));
                buttonStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                buttonStyle.Setters.Add(new Setter(UIElement.EffectProperty, new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = Colors.Black,
                    ShadowDepth = 5,
                    BlurRadius = 10
                }));

                ControlTemplate controlTemplate = new ControlTemplate(typeof(Button));

                FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border));
                borderFactory.Name = "border";
                borderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
                borderFactory.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
                borderFactory.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
                borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(5));

                FrameworkElementFactory contentPresenterFactory = new FrameworkElementFactory(typeof(ContentPresenter));
                contentPresenterFactory.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                contentPresenterFactory.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
                borderFactory.AppendChild(contentPresenterFactory);

                controlTemplate.VisualTree = borderFactory;

                Trigger mouseOverTrigger = new Trigger
                {
                    Property = UIElement.IsMouseOverProperty,
                    Value = true
                };
                // Hovering swaps the border's background for a green gradient and deepens the
                // shadow.
                mouseOverTrigger.Setters.Add(new Setter(Border.BackgroundProperty, new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = new GradientStopCollection
        {
            new GradientStop(Colors.LightGreen, 0),
            new GradientStop(Colors.Green, 1)
        }
                }, "border"));
                mouseOverTrigger.Setters.Add(new Setter(UIElement.EffectProperty, new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = Colors.Black,
                    ShadowDepth = 10,
                    BlurRadius = 15
                }));
                controlTemplate.Triggers.Add(mouseOverTrigger);

                buttonStyle.Setters.Add(new Setter(Control.TemplateProperty, controlTemplate));

                ResultButton.Style = buttonStyle;

                // The player is stopped and the reference dropped. OnClosed later skips it because
                // the field is null.
                if (mediaElement != null)
                {
                    mediaElement.Stop();
                    mediaElement = null;
                }
                try
                {
                    // The timer is stopped so that a manual finish is not followed by a second
                    // call from RestartTimer_Tick.
                    restartTimer.Stop();
                    StopCapture();
                    ReleaseNet();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка при остановке сети: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private async void ResultButton_Click(object sender, RoutedEventArgs e)
        {


            // The button text again selects the action.
            if (ResultButton.Content.ToString() == "Результат")
            {
                // Инвертируем видимость InitialGrid и ResultGrid
                InitialGrid.Visibility = Visibility.Hidden;
                ResultGrid.Visibility = Visibility.Visible;

                // The verdict is kept in _description, which saveResult stores as main_emotion.
                // When the video was liked, the watch-again button is hidden.
                _description = DetermineVideoFeedback();
                ResultDescriptionText.Text = _description;
                if (_description == "Видео понравилось") WatchAgain.Visibility = Visibility.Hidden;

                // The bar chart shows the running totals truncated to whole numbers, in the order
                // fear, sadness, neutral, anger, disgust, surprise, happiness. Contempt has no
                // bar.
                EmotionBarChart.Series = new SeriesCollection
            {
                new ColumnSeries
                {
                    Title = "Эмоции",
                    Values = new ChartValues<int> { (int)emotionSave["fear"], (int)emotionSave["sadness"], (int)emotionSave["neutral"],
(int)emotionSave["anger"], (int)emotionSave["disgust"], (int)emotionSave["surprise"], (int)emotionSave["happiness"] }
                }
            };
            }
            
            else if (ResultButton.Content.ToString() == "Подключить Bluetooth")
            {
                // ConnectWatch is started without being awaited, and the button is disabled at
                // once so it cannot be pressed again while pairing runs.
                ConnectWatch();
                ResultButton.IsEnabled = false;
            }
        }

        private async void ConnectWatch()
        {
            try
            {

                var filter = new BluetoothLEScanFilter();
                filter.NamePrefix = "vívo";  // Убедитесь, что название устройства в вашей системе именно "vívo"

                var options = new RequestDeviceOptions();
                options.Filters.Add(filter);

                // When no device is returned, nothing else happens and the watch stays unpaired.
                device = await Bluetooth.RequestDeviceAsync(options);
                if (device != null)
                {
                    gatt = device.Gatt;
                    await gatt.ConnectAsync();

                    // Обнаружение сервиса
                    System.Guid garminV4Svc = new System.Guid("6a4e2800-667b-11e3-949a-0800200c9a66");
                    System.Guid garminV4ChrNoti = new System.Guid("6a4e2812-667b-11e3-949a-0800200c9a66");
                    System.Guid garminV4ChrWrite = new System.Guid("6a4e2822-667b-11e3-949a-0800200c9a66");

                    // After connecting, notifications are enabled on one characteristic and then
                    // three fixed commands are written to another. The handler is attached before
                    // notifications start so early values reach it.
                    GattService service = await gatt.GetPrimaryServiceAsync(garminV4Svc);
                    GattCharacteristic characteristicNoti = await service.GetCharacteristicAsync(garminV4ChrNoti);

                    characteristicNoti.CharacteristicValueChanged += Characteristic_CharacteristicNotiValueChanged;

                    await characteristicNoti.StartNotificationsAsync();

                    GattCharacteristic charWrite = await service.GetCharacteristicAsync(garminV4ChrWrite);
                    byte[] data0 = new byte[] { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x06, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data0);

                    byte[] data1 = new byte[] { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x07, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data1);

                    byte[] data2 = new byte[] { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x08, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data2);
                    // The pulse label appears only after every step above succeeds. Any failure
                    // shows a message instead.
                    BpmLabel.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при сканировании: " + ex.Message);
            }
        }

        private void Characteristic_CharacteristicNotiValueChanged(object sender, GattCharacteristicValueChangedEventArgs e)
        {
            // Updates run on the label's dispatcher, where the label can be changed.
            BpmLabel.Dispatcher.Invoke(() =>
            {
                // Only 6-byte notifications are used, with byte 2 read as the pulse. Other lengths
                // are ignored.
                if (e.Value.Length == 6)
                {
                    bpmLast = bpm;
                    bpm = e.Value[2];
                    // Until the test starts, every reading goes into the baseline: readings of 70,
                    // 72 and 74 give a bpmAvg of 72.
                    if(!bpmAvgStop)
                    {
                        bpmSum += e.Value[2];
                        bpmCounter++;
                        bpmAvg=bpmSum/bpmCounter;

                    }
                    BpmLabel.Content = e.Value[2].ToString();
                    // During the test the label shows the current pulse followed by the frozen
                    // baseline.
                    if (bpmAvgStop) BpmLabel.Content += "/ " + bpmAvg.ToString();
                }

            });
        }

        private string DetermineVideoFeedback()
        {
            // Compares the summed running totals of happiness and surprise against sadness, anger,
            // fear and disgust, leaving out neutral and contempt. With 12 + 3 against 4 + 2 + 1 +
            // 0 the video counts as liked, and an exact tie counts as not liked.
            if (emotionSave["happiness"] + emotionSave["surprise"] > emotionSave["sadness"] + emotionSave["anger"] + emotionSave["fear"] + emotionSave["disgust"])
            {
                return "Видео понравилось";
            }
            else
            {
                return "Видео не понравилось";
            }
        }

        private void WatchAnotherVideo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops the camera and frees the model before closing. OnClosed repeats both, and
                // each does nothing once its object is null.
                StopCapture();
                ReleaseNet();
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при остановке сети: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SaveResult_Click(object sender, RoutedEventArgs e)
        {
            saveResult();
        }

        private void GoToMainMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StopCapture();
                ReleaseNet();
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при остановке сети: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on every close path, including Escape, the close buttons and the error paths that
        /// call Close. It is therefore where the camera, model, watch and player are released.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                StopCapture();
                ReleaseNet();
                // A watch still paired is let go with the window.
                gatt?.Disconnect();
                // After a finished test, mediaElement is already null and this step is skipped.
                if (mediaElement != null)
                {
                    mediaElement.Stop();
                    mediaElement.Source = null;
                    mediaElement.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при закрытии окна: " + ex.Message + "\n" + ex.StackTrace, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            base.OnClosed(e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window. F8 opens a new camera preview window each time it is
            // pressed.
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (e.Key == Key.F8)
            {
                // The camera preview: ProcessFrame sends it each frame while showCapture is set.
                _cameraCaptureWindow = new CameraCapture();
                _cameraCaptureWindow.Show();
                showCapture = true;
            }
        }
    }
}
