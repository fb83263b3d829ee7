/*
 * Runs the login window. On construction it prepares the SQLite file psycho.db beside the
 * executable, starts a check for a newer published release, and prefills the credential fields.
 * Pressing Enter in the password box and clicking the button both lead to LogIn. LogIn validates
 * field lengths, looks the pair up in the users table and, on a match, stores the row in the
 * static AuthManagerProfile before switching to BaseMenu. InitializeDatabase either builds a fresh
 * schema with seed rows, or migrates an existing file in place.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TestConnectAI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// InitializeDatabase runs synchronously first, so the schema and seeded accounts exist
        /// before any login. updateAsync is started without being awaited: it runs here only up to
        /// its first await and resumes later on the UI thread, where it may close this window. The
        /// prefilled values match the seeded doctor account.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitializeDatabase(); // Вызов метода при запуске приложения
            updateAsync();
            userLogin.Text = "doctor";
            userPass.Password = "doctor";
        }
        /// <summary>
        /// Compares the installed version with the newest release tag from the GitHub releases API.
        /// When the tag is higher, it launches the bundled updater executable and closes this
        /// window. Every failure, including a network error, an empty release list or a malformed
        /// version string, is caught and only written to the console, so the login window keeps
        /// working.
        /// </summary>
        private async Task updateAsync()
        {
            string RepoOwner = "WelvaVo";
            string RepoName = "Sineris";
            string currentVersionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.json");
            string appFolder = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                HttpClient client = new HttpClient();

                // Загрузка локального JSON файла
                string currentVersion = "0.8.4"; // Здесь хранится локальная версия
                // The hard-coded version is only a fallback; a version.json in the application
                // folder overrides it with its "version" property. If that property is absent, the
                // indexer yields null, ToString throws, and control goes to the catch.
                if (File.Exists(currentVersionPath))
                {
                    var versionJson = JObject.Parse(File.ReadAllText(currentVersionPath));
                    currentVersion = versionJson["version"].ToString();
                }

                // API запроса для получения информации о последнем релизе
                string releasesUrl = $"https://api.github.com/repos/{RepoOwner}/{RepoName}/releases";
                // GitHub's REST API rejects requests without a User-Agent header, so one is set
                // before the call.
                client.DefaultRequestHeaders.Add("User-Agent", "CSharpApp");
                string response = await client.GetStringAsync(releasesUrl);
                JArray releases = JArray.Parse(response);

                // The first element of the returned list is treated as the newest release. An
                // empty list throws an out-of-range exception that ends in the catch.
                JToken latestRelease = releases[0]; // Возьмем последний релиз

                string latestVersion = latestRelease["tag_name"].ToString(); // Версия последнего релиза
                JArray assets = latestRelease["assets"] as JArray;

                // Найдем файл обновления в формате .zip или .rar
                var zipAsset = assets.FirstOrDefault(a => a["name"].ToString().EndsWith(".zip") || a["name"].ToString().EndsWith(".rar")); // Найти архив в формате .zip или .rar
                // The archive search comes before the version comparison, so a release with no
                // .zip or .rar asset ends the check even when its tag is newer.
                if (zipAsset == null)
                {
                    Console.WriteLine("Архив обновлений не найден.");
                    return;
                }

                string downloadUrl = zipAsset["browser_download_url"].ToString(); // URL для скачивания архива

                // Worked example: tag "v0.9.0" becomes "0.9.0" after TrimStart. Version compares
                // component by component, so 0.9.0 > 0.8.4 and the update starts. Tag "v0.8.4" is
                // equal, so nothing happens. A tag that Version cannot parse throws into the
                // catch.
                if (new Version(latestVersion.TrimStart('v')) > new Version(currentVersion))
                {
                    MessageBox.Show($"Найдена новая версия: {latestVersion} (текущая: {currentVersion})");

                    // The MessageBox above blocks until dismissed, so the user sees the notice
                    // before the updater starts and this window closes.
                    System.Diagnostics.Process.Start(Path.Combine(appFolder, "update_sineris.exe"));
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при проверке обновлений: {ex.Message}");
            }
        }
        /// <summary>
        /// Return in the password box takes the same path as the login button, so both share
        /// LogIn's validation and lookup.
        /// </summary>
        private void UserPass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LogIn(); // Вызов метода для входа
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LogIn();
        }

        /// <summary>
        /// Both fields are checked and marked before the early return, so two short values show
        /// both red highlights at once. A field that passes is reset to white with no tooltip,
        /// which clears marks left by an earlier attempt.
        /// </summary>
        private void LogIn()
        {
            string login = userLogin.Text;
            // Only the password is trimmed; the login is compared as typed. For example, " doctor"
            // with a leading space passes the length check but matches no row.
            string pass = userPass.Password.Trim();

            if (login.Length < 3)
            {
                userLogin.ToolTip = "Логин должен содержать 3 и более символов";
                userLogin.Background = Brushes.IndianRed;
            }
            else
            {
                userLogin.ToolTip = "";
                userLogin.Background = Brushes.White;
            }

            if (pass.Length < 3)
            {
                userPass.ToolTip = "Пароль должен содержать 3 и более символов";
                userPass.Background = Brushes.IndianRed;
            }
            else
            {
                userPass.ToolTip = "";
                userPass.Background = Brushes.White;
            }

            if (login.Length < 3 || pass.Length < 3)
            {
                return;
            }

            try
            {
                // Пути к файлу базы данных
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");
                // The path is rebuilt from the executable's folder on every attempt, so it names
                // the same file InitializeDatabase creates or migrates.
                string connectionString = $"Data Source={dbPath};Version=3;";
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Запрос для проверки существования пользователя
                    // ВЫБЕРИ ИЗ users ТАБЛИЦЫ id и first_name, email, access ГДЕ login и password ИЗ пользовательских данных.
                    string query = "SELECT id, first_name, email, access FROM \"users\" WHERE login = @login AND password = @password";

                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("login", login);
                        command.Parameters.AddWithValue("password", pass);

                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first matching row is read. If several users share a login
                            // and password, the first row returned is used.
                            if (reader.Read()) // если данные введены неверно, то в таком случае ничего выдано не будет
                            {

                                // если данные введены верно, то выдает запись о нем
                                AuthManagerProfile.SetManagerId(reader.GetInt32(0));
                                AuthManagerProfile.SetManagerName(reader.GetString(1));
                                AuthManagerProfile.SetManagerEmail(reader.GetString(2));
                                AuthManagerProfile.SetManagerAccess(reader.GetString(3));

                                // The menu is shown before this window closes, so a window stays
                                // open throughout. AuthManagerProfile already holds the matched
                                // id, name, email and access by this point, ready for BaseMenu to
                                // read.
                                BaseMenu baseMenu = new BaseMenu();
                                baseMenu.Show(); // Открываем новое окно
                                this.Close(); // Закрываем текущее окно входа
                            }
                            else
                            {
                                MessageBox.Show("Пользователь не найден.");
                            }
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                // Any database error, such as a missing table or an unreadable file, is shown as
                // the exception message instead of ending the application.
                MessageBox.Show(ex.Message);

            }


        }

        /// <summary>
        /// Seeds one video row and one music row. The two inserts use separate try blocks and
        /// connections, so a failure in the first is reported and the second is still attempted.
        /// Nothing checks for existing rows, so each call adds another pair; in this file it is
        /// called only right after the tables are first created.
        /// </summary>
        public void LoadBaseMedia()
        {
            try
            {
                // Путь к файлу базы данных
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");

                string connectionString = $"Data Source={dbPath};Version=3;";

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Запрос для вставки данных видео
                    // ВСТАВЬ_ИЗ video ТАБЛИЦЫ video_name, video_image, video_source, video_description, video_type ЗНАЧЕНИЯ (Цветочное поле, Image/video2.png, Путь, Описание видео, Тип видео);
                    string query = $"INSERT INTO video (video_name, video_image, video_source, video_description, video_type) \r\n" +
                        $"                                                    VALUES (@VideoName, @VideoImage, @VideoSource, @VideoDescription, @VideoType)";

                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("VideoName", "Цветочное поле");
                        command.Parameters.AddWithValue("VideoImage", "Image/video2.png");
                        // Генерация пути к видеофайлу в текущем каталоге
                        string videoFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Video\Цветочное поле.mp4");
                        // The source is stored as an absolute path under the current application
                        // folder. VideoService later finds the row by matching video_source
                        // against Video.FilePath, so that lookup needs the exact same text. If the
                        // application folder is moved, the stored path still names the old
                        // location.
                        command.Parameters.AddWithValue("VideoSource", videoFilePath);
                        command.Parameters.AddWithValue("VideoDescription", "Описание видео");
                        command.Parameters.AddWithValue("VideoType", "Релаксация");

                        command.ExecuteNonQuery();
                    }


                }

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

            try
            {
                // Путь к файлу базы данных
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");

                string connectionString = $"Data Source={dbPath};Version=3;";

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Запрос для вставки данных аудио
                    string query = $"INSERT INTO music (music_name, music_source, music_image, music_description, music_type) \r\n" +
                        $"                                                    VALUES (@MusicName, @MusicSource, @MusicImage, @MusicDescription, @MusicType)";

                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@MusicName", "polet-shmelya-pianino");
                        // Генерация пути к аудиофайлу в текущем каталоге
                        string musicFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Music\polet-shmelya-pianino.mp3");
                        // As with the video row, the music source is an absolute path fixed at the
                        // moment of seeding.
                        command.Parameters.AddWithValue("@MusicSource", musicFilePath);
                        command.Parameters.AddWithValue("@MusicImage", "Image/music.png");
                        command.Parameters.AddWithValue("@MusicDescription", "Описание аудио");
                        command.Parameters.AddWithValue("@MusicType", "Релаксация – классическая музыка");

                        command.ExecuteNonQuery();
                    }


                }

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Takes one of two paths depending on whether psycho.db exists. A missing file is created
        /// and filled with the full schema, two accounts, a sample patient and the seed media. An
        /// existing file is migrated instead: user_id becomes patient_id in health and result, an
        /// admin-login row with USER access becomes the doctor account, and an admin row is added
        /// if none exists. Nothing here catches exceptions, so a failure propagates out of the
        /// MainWindow constructor.
        /// </summary>
        public void InitializeDatabase()
        {
            // Путь к файлу базы данных
            string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db");

            // Проверяем, существует ли файл базы данных
            if (!File.Exists(dbPath))
            {

                // Создаем файл базы данных
                SQLiteConnection.CreateFile(dbPath);
                string connectionString = $"Data Source={dbPath};Version=3;";

                // Создаем таблицы, если их нет
                string createTablesQuery = @"
                    CREATE TABLE IF NOT EXISTS health
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        patient_id INTEGER NOT NULL,
                        date_at DATE NOT NULL,
                        scale_satisfaction INTEGER DEFAULT 1,
                        scale_mood INTEGER DEFAULT 1,
                        scale_wellbeing INTEGER DEFAULT 1,
                        scale_productivity INTEGER DEFAULT 1
                    );

                    CREATE TABLE IF NOT EXISTS music
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        music_source TEXT NOT NULL,
                        music_name TEXT NOT NULL,
                        music_image TEXT,
                        music_description TEXT,
                        music_type TEXT
                    );

                    CREATE TABLE IF NOT EXISTS result
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        seanse TEXT NOT NULL,
                        emotions TEXT NOT NULL,
                        health TEXT NOT NULL,
                        main_emotion TEXT NOT NULL,
                        patient_id INTEGER NOT NULL,
                        created_at TIMESTAMP
                    );

                    CREATE TABLE IF NOT EXISTS video
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        video_name TEXT NOT NULL,
                        video_image TEXT,
                        video_source TEXT NOT NULL,
                        video_description TEXT,
                        video_type TEXT
                    );

                    CREATE TABLE IF NOT EXISTS users
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        login TEXT NOT NULL DEFAULT 'user',
                        password TEXT NOT NULL DEFAULT 'password',
                        first_name TEXT,
                        second_name TEXT,
                        last_name TEXT,
                        email TEXT,
                        access TEXT DEFAULT 'USER'
                    );

                    CREATE TABLE IF NOT EXISTS patients
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        name TEXT,
                        birthdate TEXT,
                        gender TEXT,
                        snils TEXT,
                        phone TEXT,
                        email TEXT,
                        access TEXT DEFAULT 'USER'
                    );

                    
                    -- Вставка начальных данных в таблицу users
                    INSERT INTO users (login, password, first_name, second_name, last_name, email, access) 
                    VALUES ('doctor', 'doctor', 'Имя', 'Отчество', 'Фамилия', 'user@mail.com', 'USER');
                    INSERT INTO users (login, password, first_name, second_name, last_name, email, access) 
                    VALUES ('admin', 'admin', 'Admin', 'Admin', 'Admin', 'admin@mail.com', 'admin');

                    INSERT INTO patients (name, birthdate, gender, snils, phone, email) 
                    VALUES ('Тестовый Пример Пациента', '17.08.1990', 'Мужской', '144-220-855 88', '+7-900-000-00-00', 'patient@mail.com');";

                // All CREATE and INSERT statements run as one multi-statement command. The new
                // schema already names the column patient_id, so the rename steps below are needed
                // only for existing files.
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(createTablesQuery, connection))
                    {
                        command.ExecuteNonQuery();

                        // LoadBaseMedia opens its own connections. It runs after ExecuteNonQuery
                        // has created the video and music tables it inserts into.
                        LoadBaseMedia();
                    }
                }
            }
            else
            {
                string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Переименование столбца в таблицах health и result
                    // user_id -> patient_id
                    string checkColumnQuery = @"SELECT COUNT(*) FROM pragma_table_info('health') WHERE name = 'patient_id';";
                    using (var command = new SQLiteCommand(checkColumnQuery, connection))
                    {
                        // Выполняем проверку и получаем результат
                        int columnExists = Convert.ToInt32(command.ExecuteScalar());

                        // Если столбец не существует, то переименовываем его
                        if (columnExists <= 0)
                        {
                            string renameColumnQuery = @"ALTER TABLE health RENAME COLUMN user_id TO patient_id;";
                          using (var renameCommand = new SQLiteCommand(renameColumnQuery, connection))
                                {
                                    renameCommand.ExecuteNonQuery();
                                }
                        }
                    }
                    connection.Close();
                }
                
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Same check and rename for the result table, on a separate connection.
                    string checkColumnQuery = @"SELECT COUNT(*) FROM pragma_table_info('result') WHERE name = 'patient_id';";
                    using (var command = new SQLiteCommand(checkColumnQuery, connection))
                    {
                        // Выполняем проверку и получаем результат
                        int columnExists = Convert.ToInt32(command.ExecuteScalar());

                        // Если столбец не существует, то переименовываем его
                        if (columnExists <= 0)
                        {
                            string renameColumnQuery = @"ALTER TABLE result RENAME COLUMN user_id TO patient_id;";
                          using (var renameCommand = new SQLiteCommand(renameColumnQuery, connection))
                                {
                                    renameCommand.ExecuteNonQuery();
                                }
                        }
                    }

                }
            

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    // Matches only a row with login 'admin' and access 'USER', and gives it the
                    // doctor credentials. The access condition keeps the administrator row, whose
                    // access is 'admin', out of the update. If no row matches, nothing changes.
                    string updateQuery = "UPDATE users SET login = 'doctor', password = 'doctor' WHERE login = 'admin' AND access = 'USER';";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    string query = $"SELECT id, first_name, email, access FROM \"users\" WHERE login = 'admin'";

                    using (var command = new SQLiteCommand(query, connection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            // No row read means no user has login 'admin', so the administrator
                            // account is inserted; an existing one is left untouched, so repeated
                            // starts add no duplicates. Because this runs after the update above,
                            // it also recreates the admin row when the previous one was just
                            // renamed to doctor.
                            if (!reader.Read()) // если администратора нет, то добавляем его
                            {
                                query = "INSERT INTO users (login, password, first_name, second_name, last_name, email, access) \r\n" +
                                    "                                                    VALUES (@login, @password, @name, @scndName, @thrdName, @mail, @access)";

                                using (var cmd = new SQLiteCommand(query, connection))
                                {
                                    cmd.Parameters.AddWithValue("login", "admin");
                                    cmd.Parameters.AddWithValue("password", "admin");
                                    cmd.Parameters.AddWithValue("name", "Admin");
                                    cmd.Parameters.AddWithValue("scndName", "Admin");
                                    cmd.Parameters.AddWithValue("thrdName", "Admin");
                                    cmd.Parameters.AddWithValue("mail", "admin@mail.com");
                                    cmd.Parameters.AddWithValue("access", "admin");

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
