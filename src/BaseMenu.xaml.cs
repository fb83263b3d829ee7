/*
 * Lists patients from a SQLite file next to the executable, records the chosen patient in
 * UserSession, shows that patient's latest session time and lets the user add a patient through an
 * inline panel. The constructor hides MainMenu for any access level other than "admin" and then
 * fills the patient list. Every database step opens and disposes its own connection. Adding a
 * patient swaps the visible panels, resizes the window and reloads the list. The navigation
 * handlers open another window and then close this one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.IO;

namespace TestConnectAI
{
    public partial class BaseMenu : Window
    {
        /// <summary>
        /// The database path is built from the executable's base directory, not the working
        /// directory, so it still works when the app is started from elsewhere.
        /// </summary>
        private string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";

        public BaseMenu()
        {
            InitializeComponent();
            // The comparison is exact and case-sensitive, so a null access value or one such as
            // "Admin" also hides the menu.
            if (AuthManagerProfile.ManagerAccess != "admin")
            { MainMenu.Visibility = Visibility.Hidden; }
            LoadPatients();
        }
        private void OnSwitchUserClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            this.Close();
        }
        private void OnStartClick(object sender, RoutedEventArgs e)
        {
            Control controlWindow = new Control();
            controlWindow.Show();
            this.Close();
        }
        private void OnMenuStartClick(object sender, RoutedEventArgs e)
        {
            Control controlWindow = new Control();
            controlWindow.ActivateMenu(true);
            controlWindow.Show();
            this.Close();
        }

        private void PatientsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (PatientsComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                // Tag holds the raw column value boxed by LoadPatients, so Convert.ToInt32 is used
                // rather than a direct cast.
                int selectedPatientId = Convert.ToInt32(selectedItem.Tag);
                // The session id is set before the query runs, so it already points at the new
                // patient if the lookup fails.
                UserSession.SetUserId(selectedPatientId);
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    // Sorting on created_at in descending order with LIMIT 1 returns only the
                    // newest row. The ordering follows the stored values.
                    string query = "SELECT created_at FROM result WHERE patient_id = @patientId ORDER BY created_at DESC LIMIT 1";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@patientId", selectedPatientId);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                string lastEntryDateStr = reader["created_at"].ToString();
                                // DateTime.Parse uses the current culture and throws if the stored
                                // text cannot be read as a date.
                                DateTime lastEntryDate = DateTime.Parse(lastEntryDateStr);
                                LastDataTextBlock.Text = "Последний сеанс пациента: " + lastEntryDate.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            else
                            {
                                LastDataTextBlock.Text = "У выбранного пациента не было проведено сеансов";
                            }
                        }
                    }
                }
            }
        }
        private void LoadPatients()
        {
            // Clearing first keeps a reload after an insert from duplicating entries.
            PatientsComboBox.Items.Clear();

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string query = "SELECT id, name FROM patients";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = reader["name"].ToString();
                        item.Tag = reader["id"];
                        PatientsComboBox.Items.Add(item);
                        // This runs on every row, but only the first assignment changes anything,
                        // so the first patient ends up selected. With no rows, nothing is
                        // selected.
                        PatientsComboBox.SelectedIndex = 0;
                    }
                }
            }
        }
        private void AddPatientButton_Click(object sender, RoutedEventArgs e)
        {
            MainMenuPanel.Visibility = Visibility.Collapsed;
            MainMenuStartButton.Visibility = Visibility.Collapsed;
            AddPatientPanel.Visibility = Visibility.Visible;
            // The form is shown at 470 pixels high. Cancel and a successful submit both return the
            // window to 300.
            this.Height = 470;
        }

        private void CancelPatientButton_Click(object sender, RoutedEventArgs e)
        {
            MainMenuPanel.Visibility = Visibility.Visible;
            MainMenuStartButton.Visibility = Visibility.Visible;
            AddPatientPanel.Visibility = Visibility.Collapsed;
            this.Height = 300;
        }

        private void SubmitPatientButton_Click(object sender, RoutedEventArgs e)
        {
            string name = NameTextBox.Text;
            string birthdate = BirthdateTextBox.Text;
            // An unchecked or indeterminate female button stores the male value.
            string gender = FemaleRadioButton.IsChecked == true ? "Женский" : "Мужской";
            string snils = SnilsTextBox.Text;
            string email = EmailTextBox.Text;
            string phone = PhoneTextBox.Text;
            // Only lengths are checked. For example, a four-letter name or a five-character
            // birthdate is rejected. The SNILS, email and phone fields may be empty, and the
            // birthdate is stored as typed text.
            if (name.Length < 5 || birthdate.Length < 6)
            {
                MessageBox.Show("Не все данные введены корректно");
            }
            else
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    string query = "INSERT INTO patients (name, birthdate, gender, snils, email, phone) VALUES (@name, @birthdate, @gender, @snils, @email, @phone)";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@name", name);
                        cmd.Parameters.AddWithValue("@birthdate", birthdate);
                        cmd.Parameters.AddWithValue("@gender", gender);
                        cmd.Parameters.AddWithValue("@snils", snils);
                        cmd.Parameters.AddWithValue("@email", email);
                        cmd.Parameters.AddWithValue("@phone", phone);
                        cmd.ExecuteNonQuery();
                    }
                }

                MainMenuPanel.Visibility = Visibility.Visible;
                MainMenuStartButton.Visibility = Visibility.Visible;
                AddPatientPanel.Visibility = Visibility.Collapsed;
                this.Height = 300;

                // Reloading shows the new patient and resets the selection to the first row. The
                // input fields keep their text.
                LoadPatients();
            }
        }
    }
}
