/*
 * Saves edits to a music entry in the SQLite psycho.db. It first finds the row whose music_source
 * equals the entry's FilePath, then writes the name, image, description and type to that row by
 * id. Every outcome, success or failure, is reported through a message box, so callers get neither
 * a return value nor an exception.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace TestConnectAI
{
    public class MusicService
    {
        private string connectionString = $"Data Source={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db")};Version=3;";
        
        public void UpdateMusic(Music music)
        {
            try
            {
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Поиск id аудио по MusicSource
                    string selectQuery = "SELECT id FROM music WHERE music_source = @MusicSource";
                    // The -1 never reaches the update, because the method returns first when no
                    // row is found.
                    int musicId = -1;

                    using (var selectCommand = new SQLiteCommand(selectQuery, connection))
                    {
                        selectCommand.Parameters.AddWithValue("MusicSource", music.FilePath);
                        // ExecuteScalar returns the first column of the first row, so when several
                        // rows share a source only that one is updated. With no rows it returns
                        // null.
                        var result = selectCommand.ExecuteScalar();

                        if (result != null)
                        {
                            musicId = Convert.ToInt32(result);
                        }
                        else
                        {
                            MessageBox.Show("Аудио с таким источником не найдено в базе данных.");
                            // Nothing is written when the source is not in the table.
                            return;
                        }
                    }

                    // Обновление данных аудио
                    string updateQuery = @"UPDATE music 
                                   SET music_name = @MusicName,
                                       music_image = @MusicImage, 
                                       music_description = @MusicDescription, 
                                       music_type = @MusicType
                                   WHERE id = @MusicId";

                    using (var updateCommand = new SQLiteCommand(updateQuery, connection))
                    {
                        updateCommand.Parameters.AddWithValue("MusicName", music.Name);
                        updateCommand.Parameters.AddWithValue("MusicImage", music.ImageSource);
                        updateCommand.Parameters.AddWithValue("MusicDescription", music.Description);
                        updateCommand.Parameters.AddWithValue("MusicType", music.Type);
                        // Updates by the id found above, so music_source itself never changes
                        // here.
                        updateCommand.Parameters.AddWithValue("MusicId", musicId);

                        int rowsAffected = updateCommand.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            MessageBox.Show("Аудио успешно обновлено в базе данных.");
                        }
                        else
                        {
                            MessageBox.Show("Ошибка при обновлении аудио в базе данных.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed open, ends the method after this message.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
