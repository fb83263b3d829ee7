/*
 * Reads and writes daily self-rating rows in the SQLite health table, each holding a patient id, a
 * date_at string and four integer scales. Each method opens its own connection and disposes it
 * before returning, so calls share no state and need no setup order. UpdateHealthRecord targets a
 * row by Id. Only a record read back through GetHealthRecordByDate carries that Id, because
 * inserting never sets it on the object.
 */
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
            // The database file psycho.db is resolved in the application's base directory, so
            // every instance works on the same file.
            _connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        }

        /// <summary>
        /// The patient's record of that day, with date_at compared as stored; null when there is
        /// none.
        /// </summary>
        public HealthRecord GetHealthRecordByDate(int userId, string dateAt)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                string query = "SELECT id, patient_id, date_at, scale_satisfaction, scale_mood, scale_wellbeing, scale_productivity FROM health WHERE patient_id = @userId AND date_at = @dateAt";
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("userId", userId);
                    command.Parameters.AddWithValue("dateAt", dateAt);
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first matching row is read. With no ORDER BY, which row comes
                        // first among several for the same patient and date is not fixed.
                        if (!reader.Read())
                        {
                            return null;
                        }
                        // Ordinals follow the SELECT column order. GetInt32 and GetString need
                        // non-null values in those columns.
                        return new HealthRecord
                        {
                            Id = reader.GetInt32(0),
                            UserId = reader.GetInt32(1),
                            DateAt = reader.GetString(2),
                            ScaleSatisfaction = reader.GetInt32(3),
                            ScaleMood = reader.GetInt32(4),
                            ScaleWellbeing = reader.GetInt32(5),
                            ScaleProductivity = reader.GetInt32(6)
                        };
                    }
                }
            }
        }

        /// <summary>
        /// record.Id is not sent and nothing is read back, so record.Id keeps whatever value it had
        /// before the insert.
        /// </summary>
        public void InsertHealthRecord(HealthRecord record)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                string query = "INSERT INTO health (patient_id, date_at, scale_satisfaction, scale_mood, scale_wellbeing, scale_productivity) VALUES (@userId, @dateAt, @scaleSatisfaction, @scaleMood, @scaleWellbeing, @scaleProductivity)";
                using (var command = new SQLiteCommand(query, connection))
                {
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

        public void UpdateHealthRecord(HealthRecord record)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                // Only the four scales change; patient_id and date_at stay as stored. An Id with
                // no row updates nothing and raises no error.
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
