using System;
using System.Data.SQLite;
using System.IO;

namespace TestConnectAI
{
    public class HealthRepository
    {
        private readonly string _connectionString;

        public HealthRepository(string connectionString)
        {
            // The database is always psycho.db in the application's base directory, the same file
            // the test window and MusicService open.
            _connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        }

        public HealthRecord GetHealthRecordByDate(int userId, string dateAt)
        {
            return null;
        }

        /// <summary>
        /// Opens a new connection per call and writes one row per record; the row id is left to the
        /// database.
        /// </summary>
        public void InsertHealthRecord(HealthRecord record)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                string query = "INSERT INTO health (patient_id, date_at, scale_satisfaction, scale_mood, scale_wellbeing, scale_productivity) VALUES (@userId, @dateAt, @scaleSatisfaction, @scaleMood, @scaleWellbeing, @scaleProductivity)";
                using (var command = new SQLiteCommand(query, connection))
                {
                    // Parameter names omit the @ prefix used in the SQL; System.Data.SQLite
                    // matches them either way.
                    command.Parameters.AddWithValue("userId", record.UserId);
                    command.Parameters.AddWithValue("dateAt", record.DateAt);
                    command.Parameters.AddWithValue("scaleSatisfaction", record.ScaleSatisfaction);
                    command.Parameters.AddWithValue("scaleMood", record.ScaleMood);
                    command.Parameters.AddWithValue("scaleWellbeing", record.ScaleWellbeing);
                    command.Parameters.AddWithValue("scaleProductivity", record.ScaleProductivity);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The row is found only by record.Id; patient_id and date_at are not changed, and an
        /// unknown Id updates nothing without an error.
        /// </summary>
        public void UpdateHealthRecord(HealthRecord record)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                string query = "UPDATE health SET scale_satisfaction = @scaleSatisfaction, scale_mood = @scaleMood, scale_wellbeing = @scaleWellbeing, scale_productivity = @scaleProductivity WHERE id = @id";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("scaleSatisfaction", record.ScaleSatisfaction);
                    command.Parameters.AddWithValue("scaleMood", record.ScaleMood);
                    command.Parameters.AddWithValue("scaleWellbeing", record.ScaleWellbeing);
                    command.Parameters.AddWithValue("scaleProductivity", record.ScaleProductivity);
                    command.Parameters.AddWithValue("id", record.Id);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
