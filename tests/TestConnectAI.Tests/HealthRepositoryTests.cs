/*
 * Tests HealthRepository against a real SQLite file. The constructor rebuilds the health table,
 * the Insert helper adds rows through the repository, and each test reads rows back by patient and
 * day with GetHealthRecordByDate. xUnit makes a new instance for every test, so no test sees
 * another's rows.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace TestConnectAI.Tests
{
    /// <summary>
    /// HealthRepository always opens psycho.db beside the running assembly; each test starts it
    /// with an empty health table as MainWindow.InitializeDatabase creates it.
    /// </summary>
    public class HealthRepositoryTests
    {
        private readonly string _connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        private readonly HealthRepository _repository;

        public HealthRepositoryTests()
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                // Dropping the table also resets its AUTOINCREMENT counter, so ids start again at
                // 1 in every test.
                string query = @"DROP TABLE IF EXISTS health;
                    CREATE TABLE health
                    (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        patient_id INTEGER NOT NULL,
                        date_at DATE NOT NULL,
                        scale_satisfaction INTEGER DEFAULT 1,
                        scale_mood INTEGER DEFAULT 1,
                        scale_wellbeing INTEGER DEFAULT 1,
                        scale_productivity INTEGER DEFAULT 1
                    );";
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            _repository = new HealthRepository(_connectionString);
        }

        /// <summary>
        /// The four scales get consecutive values from scale, so a column read from the wrong place
        /// shows up; scale 5 gives 5, 6, 7, 8.
        /// </summary>
        private void Insert(int patientId, string dateAt, int scale)
        {
            _repository.InsertHealthRecord(new HealthRecord
            {
                UserId = patientId,
                DateAt = dateAt,
                ScaleSatisfaction = scale,
                ScaleMood = scale + 1,
                ScaleWellbeing = scale + 2,
                ScaleProductivity = scale + 3
            });
        }

        [Fact]
        public void RecordOfADayIsFoundByPatientAndDay()
        {
            // The first two rows match only the patient or only the day, so the lookup has to
            // match both.
            Insert(7, "2026-12-12", 1);
            Insert(8, "2026-12-13", 2);
            Insert(7, "2026-12-13", 5);

            HealthRecord record = _repository.GetHealthRecordByDate(7, "2026-12-13");

            Assert.NotNull(record);
            // The third insert into the fresh table gets id 3.
            Assert.Equal(3, record.Id);
            Assert.Equal(7, record.UserId);
            Assert.Equal("2026-12-13", record.DateAt);
            Assert.Equal(new[] { 5, 6, 7, 8 }, new[] { record.ScaleSatisfaction, record.ScaleMood, record.ScaleWellbeing, record.ScaleProductivity });
        }

        [Fact]
        public void AnotherDayOrAnotherPatientHasNoRecord()
        {
            Insert(7, "2026-12-13", 5);

            // Each lookup differs from the stored row in just one key: the day in the first, the
            // patient in the second.
            Assert.Null(_repository.GetHealthRecordByDate(7, "2026-12-14"));
            Assert.Null(_repository.GetHealthRecordByDate(9, "2026-12-13"));
        }

        [Fact]
        public void UpdatedRecordIsReadBackChanged()
        {
            Insert(7, "2026-12-13", 5);
            HealthRecord record = _repository.GetHealthRecordByDate(7, "2026-12-13");

            record.ScaleSatisfaction = 10;
            record.ScaleMood = 9;
            record.ScaleWellbeing = 2;
            record.ScaleProductivity = 1;
            _repository.UpdateHealthRecord(record);

            // The same Id coming back with the new values shows that the update changed the
            // existing row.
            HealthRecord readBack = _repository.GetHealthRecordByDate(7, "2026-12-13");
            Assert.Equal(record.Id, readBack.Id);
            Assert.Equal(new[] { 10, 9, 2, 1 }, new[] { readBack.ScaleSatisfaction, readBack.ScaleMood, readBack.ScaleWellbeing, readBack.ScaleProductivity });
        }
    }
}
