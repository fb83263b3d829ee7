/*
 * Main window after sign-in: it shows the signed-in patient's profile from the SQLite file
 * psycho.db and lists the video and music records from the same file. Admins can add and edit
 * those records; users open media in the external player or in session and test windows.
 * Selections reach SelectedVideo and SelectedMusic through RelayCommands or mouse handlers, and
 * the setters keep the IsSelected flags in step. The session and test windows replace each other,
 * and the watch window replaces itself. Each child window lives in a static field that its own
 * Closed handler clears. A Bluetooth LE connection feeds notification values into a running
 * average published through UserSession.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace TestConnectAI
{
    public partial class Control : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 imports for finding a top-level window by class or title, changing its show state
        /// and moving or resizing it. SetLastError lets a failed call be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// ShowWindow command value that restores a minimized or maximized window to its normal
        /// size and position.
        /// </summary>
        private const int SW_RESTORE = 9;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CloseProcesses reads these two handles and kills each one only while it is non-null and
        /// still running.
        /// </summary>
        private Process _pythonProcess; // Процесс Python
        private Process _wmPlayerProcess; // Процесс плеера Windows Media

        private Video _selectedVideo;
        private Music _selectedMusic;

        /// <summary>
        /// These fields are static, so every Control instance sees the same child windows, and an
        /// opener in one instance closes windows opened by another.
        /// </summary>
        private static WatchVideoWindow _watchVideoWindow;
        private static ChartConnectAI _seanseWindow;
        private static LuscherTest _testWindow;

        /// <summary>
        /// The list's single selected video, kept in step with the IsSelected flags of the items.
        /// </summary>
        public Video SelectedVideo
        {
            get => _selectedVideo;
            set
            {
                // Reassigning the current item does nothing, so no change event fires and the
                // flags are not touched.
                if (_selectedVideo != value)
                {
                    _selectedVideo = value;
                    OnPropertyChanged(nameof(SelectedVideo));
                    // Every item in Videos is cleared before the new one is flagged, so among the
                    // current items only the new selection stays flagged. Assigning null leaves
                    // every item cleared.
                    DeselectAllVideos();
                    if (_selectedVideo != null)
                    {
                        _selectedVideo.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Works the same way as SelectedVideo, over Musics and their IsSelected flags.
        /// </summary>
        public Music SelectedMusic
        {
            get => _selectedMusic;
            set
            {
                if (_selectedMusic != value)
                {
                    _selectedMusic = value;
                    OnPropertyChanged(nameof(SelectedMusic));
                    DeselectAllMusics();
                    if (_selectedMusic != null)
                    {
                        _selectedMusic.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// These properties raise no change notification when assigned, so the constructor fills
        /// them before it sets DataContext.
        /// </summary>
        public ObservableCollection<Video> Videos { get; set; }
        public ObservableCollection<Music> Musics { get; set; }

        public System.Windows.Input.ICommand VideoSelectedCommand { get; }
        public System.Windows.Input.ICommand MusicSelectedCommand { get; }

        /// <summary>
        /// Full path two folders above the base directory. For example, C:\app\bin\Debug\ combined
        /// with ..\.. becomes C:\app.
        /// </summary>
        private string projectPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\.."));

        /// <summary>
        /// Running totals for the notification average. Nothing shown resets them, so they build up
        /// over every notification for the life of this window, across repeated connects too.
        /// </summary>
        double bpmSum = 0;
        int bpmCounter = 0;
        /// <summary>
        /// SQLite version 3 database in the application's base directory. The data methods build
        /// the same string locally.
        /// </summary>
        private string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        public Control()
        {
            // This must run first, because the tabs and profile text blocks used below are created
            // by it.
            InitializeComponent();

            // The check is an exact, case-sensitive match, so any other value, including null,
            // hides the video and audio tabs.
            if (AuthManagerProfile.ManagerAccess != "admin")
            {
                TabVideo.Visibility = Visibility.Hidden;
                TabAudio.Visibility = Visibility.Hidden;
            }
            // This reads the database at construction, so a missing or locked psycho.db throws out
            // of the constructor and the window is never shown.
            LoadUserProfile();
            Videos = new ObservableCollection<Video>();
            // The collection is filled in place before binding, so the first evaluation of the
            // bindings already sees every row.
            LoadVideosFromDatabase(Videos);

            Musics = new ObservableCollection<Music>();
            LoadMusicFromDatabase(Musics);

            // The command parameter is cast directly, so a parameter of another type throws
            // InvalidCastException. A null parameter clears the selection.
            VideoSelectedCommand = new RelayCommand(video => SelectedVideo = (Video)video);
            MusicSelectedCommand = new RelayCommand(music => SelectedMusic = (Music)music);

            // Binding to the window itself lets the XAML reach Videos, Musics, the selection
            // properties and the commands.
            this.DataContext = this;
        }

        /// <summary>
        /// Hides the session and profile tabs and switches the tab control to the tab at index 2.
        /// </summary>
        public void ActivateMenu(bool hideS)
        {
            TabSeanse.Visibility = Visibility.Hidden;
            TabProfile.Visibility = Visibility.Hidden;
            TabMenu.SelectedIndex = 2;
        }

        private void LoadUserProfile()
        {
            // The id comes from the shared session, so a user must be signed in before this window
            // is built.
            int userId = UserSession.UserId; // Получаем ID пользователя из сессии
            var profile = GetUserProfile(userId);

            // When no patient row matches, the text blocks keep their values from the XAML.
            if (profile != null)
            {
                GenderTextBlock.Text = "Пол: " + profile.Gender;
                BirthDateTextBlock.Text = "Дата рождения: " + profile.Birthdate;
                LastNameTextBlock.Text = profile.Name;
                PhoneTextBlock.Text = "Телефон: " + profile.Phone;
                EmailTextBlock.Text = "Почта: " + profile.Email;
            }
        }

        /// <summary>
        /// Reads the first patients row with the given id through a parameterized query and returns
        /// null when there is none. A NULL column becomes an empty string, because DBNull.ToString
        /// returns "".
        /// </summary>
        private UserProfile GetUserProfile(int userId)
        {
            UserProfile profile = null;
            string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                string query = "SELECT name, gender, birthdate, phone, email FROM patients WHERE id = @UserId";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("UserId", userId);

                    using (var reader = command.ExecuteReader())
                    {
                        // Only one row is read. The query selects by id, so extra rows with that
                        // id would be ignored.
                        if (reader.Read())
                        {
                            profile = new UserProfile
                            {
                                Name = reader["name"].ToString(),
                                Gender = reader["gender"].ToString(),
                                Birthdate = reader["birthdate"].ToString(),
                                Phone = reader["phone"].ToString(),
                                Email = reader["email"].ToString()
                            };
                        }
                    }
                }
            }
            return profile;
        }

        /// <summary>
        /// The null-conditional call means raising the event with no subscribers does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //Video
        public void LoadVideosFromDatabase(ObservableCollection<Video> videos)
        {
            // Appends every row of the video table to the given collection without clearing it
            // first, so a second call adds duplicates. With no ORDER BY, rows come in whatever
            // order SQLite returns.
            string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                string query = "SELECT video_name, video_image, video_source, video_description, video_type FROM video";
                using (var command = new SQLiteCommand(query, connection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            videos.Add(new Video
                            {
                                Name = reader["video_name"].ToString(),
                                FilePath = reader["video_source"].ToString(),
                                ImageSource = reader["video_image"].ToString(),
                                Description = reader["video_description"].ToString(),
                                Type = reader["video_type"].ToString()
                            });
                        }
                    }
                }
            }
        }

        //Music
        public void LoadMusicFromDatabase(ObservableCollection<Music> musicCollection)
        {
            // Works the same way as the video loader, over the music table. It also appends
            // without clearing.
            string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                string query = "SELECT music_name, music_source, music_image, music_description, music_type FROM music";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var music = new Music
                        {
                            Name = reader["music_name"].ToString(),
                            FilePath = reader["music_source"].ToString(),
                            ImageSource = reader["music_image"].ToString(),
                            Description = reader["music_description"].ToString(),
                            Type = reader["music_type"].ToString()
                        };
                        musicCollection.Add(music);
                    }
                }
            }
        }

        //------------------------------------Обшие методы-----------------------
        private void LoadFiles<T>(string path, ObservableCollection<T> collection, string searchPattern, Func<FileInfo, T> createItem)
        {
            // Adds one item per file that matches the pattern, using the factory on each file.
            // Only the top folder is searched, and a missing folder throws
            // DirectoryNotFoundException before anything is added.
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles(searchPattern);

            foreach (var file in files)
            {
                collection.Add(createItem(file));
            }
        }

        /// <summary>
        /// Items from disk keep the extension in Name, which sets them apart from the add dialog,
        /// which strips it. They get a fixed image and type label and no description.
        /// </summary>
        private void LoadVideos(string path)
        {
            LoadFiles(path, Videos, "*.mp4", file => new Video
            {
                Name = file.Name,
                FilePath = file.FullName,
                ImageSource = "Image/video2.png",
                Type = "Мобилизация"
            });
        }

        private void LoadMusics(string path)
        {
            LoadFiles(path, Musics, "*.mp3", file => new Music
            {
                Name = file.Name,
                FilePath = file.FullName,
                ImageSource = "Image/music.png",
                Type = "Мобилизация"

            });
        }

        /// <summary>
        /// Generic select-then-play handler. The selection action runs first, so the selection
        /// stays even when the launch fails. FilePath is read through dynamic, so a T without that
        /// member throws a binder exception at run time, which the catch below shows as a message.
        /// </summary>
        private void HandleItemSelection<T>(object sender, System.Windows.Input.MouseButtonEventArgs e, Action<T> onSelectAction) where T : class
        {
            var border = sender as Border;
            if (border?.DataContext is T item)
            {
                onSelectAction(item);
                // Запуск видео или аудио
                try
                {
                    // The path is wrapped in quotes so that a path with spaces reaches the player
                    // as one argument. Shell execution resolves the wmplayer name.
                    var psi = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "wmplayer",
                        Arguments = "\"" + ((dynamic)item).FilePath + "\"",
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(psi);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка при запуске файла: " + ex.Message);
                }
            }
        }

        //menu Video
        private void VideoItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse route to the same setter the command uses, so both ways of selecting clear and
            // set the flags identically.
            var border = sender as Border;
            if (border?.DataContext is Video video)
            {
                SelectedVideo = video;
            }
        }

        /// <summary>
        /// Each click opens a new camera test window. Open ones are not tracked, so several can be
        /// open together.
        /// </summary>
        private void TestCamButton_Click(object sender, RoutedEventArgs e)
        {
            CamTest camWindow = new CamTest();
            camWindow.Show();
        }

        /// <summary>
        /// Opens the in-app player for the Video in the control's Tag. Other Tag values are
        /// ignored.
        /// </summary>
        private void StartWatch_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is ContentControl contentControl && contentControl.Tag is Video video)
            {
                // One player at a time: an open one is closed, which clears the field.
                if (_watchVideoWindow != null)
                {
                    _watchVideoWindow.Close();
                }
                _watchVideoWindow = new WatchVideoWindow();
                // Close raises Closed synchronously, so the old window's handler clears the field
                // before the new window is assigned. This handler then clears it when the new
                // window closes.
                _watchVideoWindow.Closed += (s, args) => _watchVideoWindow = null;
                _watchVideoWindow.Show();
                // Playback starts after Show, so the window already exists on screen when the file
                // is loaded.
                _watchVideoWindow.PlayVideo(video.FilePath);
            }
        }

        /// <summary>
        /// Opens a fresh session window for the double-clicked video and closes any session or test
        /// window first. A session window is closed here only while it is visible.
        /// </summary>
        private async void StartVideoSeanse_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is ContentControl contentControl && contentControl.Tag is Video video)
            {
                try
                {
                    if (_seanseWindow != null && _seanseWindow.IsVisible)
                    {
                        _seanseWindow.Close();
                        _seanseWindow = null;
                    }
                    if (_testWindow != null)
                    {
                        _testWindow.Close();
                        _testWindow = null;
                    }
                    _seanseWindow = new ChartConnectAI();
                    // The window clears the static field itself when closed, so the null checks
                    // above stay accurate after the user closes it.
                    _seanseWindow.Closed += (s, args) => _seanseWindow = null;
                    _seanseWindow.Show();
                    _seanseWindow.Activate();

                    // ApplicationIdle runs after the dispatcher's pending layout, render and
                    // Loaded work, so the media data reaches a fully loaded window. The lambda
                    // reads the static field when it runs. The surrounding try does not cover this
                    // callback, because it runs after the handler has returned.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _seanseWindow.Activate();
                        _seanseWindow.presetMediaData(video.FilePath, video.Name, video.Type);
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка при запуске диаграммы: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Same flow as the video session, but the four CurrentHealth values are each set to 1
        /// before any window is touched. The video path does not reset them.
        /// </summary>
        private void StartMusicSeanse_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is ContentControl contentControl && contentControl.Tag is Music music)
            {
                try
                {
                    CurrentHealth.SetSatisfaction(1);
                    CurrentHealth.SetMood(1);
                    CurrentHealth.SetWellbeing(1);
                    CurrentHealth.SetProductivity(1);
                    if (_seanseWindow != null && _seanseWindow.IsVisible)
                    {
                        _seanseWindow.Close();
                        _seanseWindow = null;
                    }
                    if (_testWindow != null)
                    {
                        _testWindow.Close();
                        _testWindow = null;
                    }
                    _seanseWindow = new ChartConnectAI();
                    _seanseWindow.Closed += (s, args) => _seanseWindow = null;
                    _seanseWindow.Show();
                    _seanseWindow.Activate();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _seanseWindow.Activate();
                        _seanseWindow.presetMediaData(music.FilePath, music.Name, music.Type);
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка при запуске диаграммы: " + ex.Message);
                }
            }
        }

        private void StartMediaSeanse_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Launches the external player through the shell and then blocks the calling thread for
        /// two seconds before returning the process. On failure it shows the message and returns
        /// null.
        /// </summary>
        private Process StartMediaPlayer(string filePath)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "wmplayer",
                    Arguments = "\"" + filePath + "\"",
                    UseShellExecute = true // Изменяем на true, чтобы запустить плеер в отдельном окне
                };
                Process mediaProcess = Process.Start(psi);
                Thread.Sleep(2000);               
                return mediaProcess;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при запуске файла: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs "python AnalyzeEmotion.py" with no window. No working directory is set, so the
        /// script path resolves against the current directory this process inherited. A failed
        /// start is reported on the UI thread and returns null.
        /// </summary>
        private Process StartPythonScript()
        {
            try
            {
                string arguments = $"AnalyzeEmotion.py";
                string pythonPath = "python";

                var startInfo = new ProcessStartInfo
                {
                    FileName = pythonPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                var process = Process.Start(startInfo);

                // Both redirected pipes are drained on thread-pool tasks, so neither pipe can fill
                // and block the child. The tasks are not awaited, and ReadStreamAsync handles its
                // own errors.
                Task.Run(() => ReadStreamAsync(process.StandardOutput)); // Чтение вывода
                Task.Run(() => ReadStreamAsync(process.StandardError));  // Чтение ошибок

                return process;
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() => MessageBox.Show("Ошибка при запуске питона: " + ex.Message));
                return null;
            }
        }

        /// <summary>
        /// ReadToEndAsync completes only when the stream closes, usually when the child exits, so
        /// the whole output is written once as a single block. Empty output writes nothing.
        /// </summary>
        private async Task ReadStreamAsync(StreamReader reader)
        {
            try
            {
                string result = await reader.ReadToEndAsync();
                if (!string.IsNullOrEmpty(result))
                {
                    // Console output is marshalled to the UI thread. Read errors are reported the
                    // same way.
                    Dispatcher.Invoke(() => Console.Write(result));
                }
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() => MessageBox.Show("Ошибка при чтении потока: " + ex.Message));
            }
        }

        /// <summary>
        /// Each process is killed and disposed only while it is non-null and still running. Both
        /// fields are checked on their own, so one missing process does not stop the other from
        /// being closed.
        /// </summary>
        private void CloseProcesses()
        {
            if (_pythonProcess != null && !_pythonProcess.HasExited)
            {
                _pythonProcess.Kill();
                _pythonProcess.Dispose();
            }

            if (_wmPlayerProcess != null && !_wmPlayerProcess.HasExited)
            {
                _wmPlayerProcess.Kill();
                _wmPlayerProcess.Dispose();
            }
        }

        /// <summary>
        /// Opens the double-clicked video from the control's Tag in the external player. Unlike
        /// HandleItemSelection, it leaves the selection unchanged.
        /// </summary>
        private void VideoItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is ContentControl control && control.Tag is Video video)
            {
                try
                {
                    var psi = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "wmplayer", // Стандартный плеер Windows
                        Arguments = "\"" + video.FilePath + "\"", // Путь к файлу в кавычках
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(psi);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка при запуске файла: " + ex.Message);
                }
            }
        }


        //music Video
        private void MusicItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var border = sender as Border;
            if (border?.DataContext is Music music)
            {
                SelectedMusic = music;
            }
        }

        private void MusicItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        //Video Edit
        private void AddVideoButton_Click(object sender, RoutedEventArgs e)
        {
            // For each chosen file a modal type dialog opens, with true marking video. Cancelling
            // it skips that file only. Confirmed files are added to the list first and then
            // inserted into the database on their own connection.
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Видео файлы (*.mp4;*.avi;*.mov)|*.mp4;*.avi;*.mov|Все файлы (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                foreach (var filePath in openFileDialog.FileNames)
                {
                    var fileInfo = new FileInfo(filePath);
                    // The flag tells the shared type dialog that video types are being chosen. The
                    // music path passes false.
                    bool isVideo = true;

                    var typeDialog = new VideoTypeSelectionWindow(isVideo);
                    if (typeDialog.ShowDialog() == true)
                    {
                        string selectedType = typeDialog.SelectedVideoType;
                        // Добавляем в коллекцию
                        Videos.Add(new Video
                        {
                            Name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name),
                            ImageSource = "Image/video2.png",
                            FilePath = fileInfo.FullName,
                            Description = "Описание видео",
                            Type = selectedType
                        });
                        //save a Database
                        try
                        {
                            // A new connection is opened for each file, so one failed insert does
                            // not affect the files after it.
                            string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
                            using (var connection = new SQLiteConnection(connectionString))
                            {
                                connection.Open();

                                string insertQuery = @"INSERT INTO video (video_name, video_image, video_source, video_description, video_type) 
                                                    VALUES (@VideoName, @VideoImage, @VideoSource, @VideoDescription, @VideoType)";

                                using (var command = new SQLiteCommand(insertQuery, connection))
                                {
                                    // The stored values match the item added above, so the list
                                    // and the table agree once the insert succeeds.
                                    command.Parameters.AddWithValue("VideoName", System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name));
                                    command.Parameters.AddWithValue("VideoImage", "Image/video2.png");
                                    command.Parameters.AddWithValue("VideoSource", fileInfo.FullName);
                                    command.Parameters.AddWithValue("VideoDescription", "Описание видео");
                                    command.Parameters.AddWithValue("VideoType", selectedType);

                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            // The file was not saved, so it leaves the list again.
                            Videos.RemoveAt(Videos.Count - 1);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The dialog gets the selected Video object itself. Only after it returns true does
        /// VideoService store that object and the change event for Videos fire. Without a
        /// selection, an error box is shown instead.
        /// </summary>
        private void EditVideoButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedVideo != null)
            {
                var editVideoWindow = new EditVideoWindow(SelectedVideo);
                if (editVideoWindow.ShowDialog() == true)
                {
                    var videoService = new VideoService();
                    videoService.UpdateVideo(SelectedVideo);
                    OnPropertyChanged(nameof(Videos));
                }
            }
            else
            {
                MessageBox.Show("Пожалуйста, выберите видео для редактирования.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //music Edit
        private void AddMusicButton_Click(object sender, RoutedEventArgs e)
        {
            // Same per-file flow as adding videos: a type dialog per file, then a list add
            // followed by an insert into the music table.
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Видео файлы (*.mp3;*.wav)|*.mp3;*.wav|Все файлы (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                foreach (var filePath in openFileDialog.FileNames)
                {
                    var fileInfo = new FileInfo(filePath);
                    bool isVideo = false;

                    // false selects the audio set of types in the shared type dialog.
                    var typeDialog = new VideoTypeSelectionWindow(isVideo);
                    if (typeDialog.ShowDialog() == true)
                    {
                        string selectedType = typeDialog.SelectedVideoType;
                        // Добавляем в коллекцию
                        Musics.Add(new Music
                        {
                            Name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name),
                            ImageSource = "Image/music.png",
                            FilePath = fileInfo.FullName,
                            Description = "Описание аудио",
                            Type = selectedType
                        });

                        // Insert failures are shown and take the file out of the list again, but do
                        // not stop the remaining files.
                        try
                        {
                            string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
                            using (var connection = new SQLiteConnection(connectionString))
                            {
                                connection.Open();

                                string insertQuery = @"INSERT INTO music (music_name, music_source, music_image, music_description, music_type) 
                                                    VALUES (@MusicName, @MusicSource, @MusicImage, @MusicDescription, @MusicType)";

                                using (var command = new SQLiteCommand(insertQuery, connection))
                                {
                                    command.Parameters.AddWithValue("@MusicName", System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name));
                                    command.Parameters.AddWithValue("@MusicSource", fileInfo.FullName);
                                    command.Parameters.AddWithValue("@MusicImage", "Image/music.png");
                                    command.Parameters.AddWithValue("@MusicDescription", "Описание аудио");
                                    command.Parameters.AddWithValue("@MusicType", selectedType);

                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            Musics.RemoveAt(Musics.Count - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as editing video: the selected Music object goes to the dialog, and MusicService
        /// stores it only after a confirmed result.
        /// </summary>
        private void EditMusicButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMusic != null)
            {
                var editMusicWindow = new EditMusicWindow(SelectedMusic);
                if (editMusicWindow.ShowDialog() == true)
                {
                    var musicService = new MusicService();
                    musicService.UpdateMusic(SelectedMusic);
                    OnPropertyChanged(nameof(Musics));
                }
            }
            else
            {
                MessageBox.Show("Пожалуйста, выберите аудио для редактирования.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Results is shown before this window closes, so under WPF's default OnLastWindowClose
        /// shutdown mode the application does not end in between.
        /// </summary>
        private void OnResultClick(object sender, RoutedEventArgs e)
        {
            Results resultsWindow = new Results();
            resultsWindow.Show();
            this.Close();
        }

        /// <summary>
        /// The menu is shown first. This window closes at Background priority, after the dispatcher
        /// has handled the menu's pending layout and rendering.
        /// </summary>
        private void ExitProfile_Click(object sender, RoutedEventArgs e)
        {
            BaseMenu menu = new BaseMenu();
            menu.Show();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            connect();
        }

        /// <summary>
        /// Asks for an LE device whose name starts with the filter prefix, connects its GATT server
        /// and subscribes to one characteristic, then writes three fixed commands to another. The
        /// method is async void, so every failure is caught here and shown. A null device ends the
        /// method without a message.
        /// </summary>
        private async void connect()
        {
            try
            {
                var filter = new InTheHand.Bluetooth.BluetoothLEScanFilter
                {
                    NamePrefix = "vívo"
                };

                var options = new InTheHand.Bluetooth.RequestDeviceOptions();
                options.Filters.Add(filter);

                // A null result means no device was returned. Nothing is connected and no message
                // is shown.
                InTheHand.Bluetooth.BluetoothDevice device = await InTheHand.Bluetooth.Bluetooth.RequestDeviceAsync(options);

                if (device != null)
                {
                    InTheHand.Bluetooth.RemoteGattServer gatt = device.Gatt;
                    await gatt.ConnectAsync();

                    // Fixed UUIDs of the service, the notifying characteristic and the writable
                    // characteristic used below.
                    Guid garminV4Svc = new Guid("6a4e2800-667b-11e3-949a-0800200c9a66");
                    Guid garminV4ChrNoti = new Guid("6a4E2812-667b-11e3-949a-0800200c9a66");
                    Guid garminV4ChrWrite = new Guid("6A4E2822-667B-11E3-949A-0800200C9A66");

                    InTheHand.Bluetooth.GattService service = await gatt.GetPrimaryServiceAsync(garminV4Svc);
                    InTheHand.Bluetooth.GattCharacteristic characteristicNoti = await service.GetCharacteristicAsync(garminV4ChrNoti);
                    // The handler is attached before notifications start, so the first value
                    // already has a handler.
                    characteristicNoti.CharacteristicValueChanged += Characteristic_CharacteristicNotiValueChanged;
                    await characteristicNoti.StartNotificationsAsync();

                    InTheHand.Bluetooth.GattCharacteristic charWrite = await service.GetCharacteristicAsync(garminV4ChrWrite);

                    // Three 13-byte commands are written in order. Each write waits for the
                    // device's response before the next one is sent.
                    byte[] data0 = { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x06, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data0);
                    byte[] data1 = { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x07, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data1);
                    byte[] data2 = { 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x08, 0x00, 0x02 };
                    await charWrite.WriteValueWithResponseAsync(data2);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при сканировании: " + ex.Message);
            }
        }

        /// <summary>
        /// Keeps a running mean of the byte at index 2 of each notification. For example, 72, 78
        /// and 81 give a sum of 231 over a count of 3, so 77 is published. The count is incremented
        /// before the division, so it is never zero there. A value shorter than three bytes throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void Characteristic_CharacteristicNotiValueChanged(object sender, InTheHand.Bluetooth.GattCharacteristicValueChangedEventArgs e)
        {
            bpmSum += e.Value[2];
            bpmCounter++;
            UserSession.SetBpmAvg(bpmSum / bpmCounter);
        }

        /// <summary>
        /// Clears the flag on every current item. The selection setters call it before flagging the
        /// new item.
        /// </summary>
        private void DeselectAllVideos()
        {
            foreach (var video in Videos)
            {
                video.IsSelected = false;
            }
        }
        private void DeselectAllMusics()
        {
            foreach (var music in Musics)
            {
                music.IsSelected = false;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens a fresh Luscher test window after closing the test window and any visible session
        /// window. The window is activated right after Show and again once the dispatcher is idle.
        /// </summary>
        private void LuchersTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_seanseWindow != null && _seanseWindow.IsVisible)
                {
                    _seanseWindow.Close();
                    _seanseWindow = null;
                }
                if (_testWindow != null)
                {
                    _testWindow.Close();
                    _testWindow = null;
                }
                _testWindow = new LuscherTest();
                // As with the session window, the test window clears its own static field when
                // closed, which keeps the null checks in the openers accurate.
                _testWindow.Closed += (s, args) => _testWindow = null;
                _testWindow.Show();
                _testWindow.Activate();

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _testWindow.Activate();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при запуске диаграммы: " + ex.Message);
            }
        }
    }
}
