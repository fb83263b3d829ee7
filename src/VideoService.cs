/*
 * Writes edits from a Video object back to the video table in psycho.db. UpdateVideo works in two
 * steps on one connection: it looks up the row id whose video_source equals the video's FilePath,
 * then updates name, image, description and type on that id. Every outcome, including a missing
 * row or an exception, is reported to the user through a MessageBox instead of a return value or a
 * thrown error.
 */
using System;
using System.Data.SQLite;
using System.Windows;

namespace TestConnectAI
{
    public class VideoService
    {
        /// <summary>
        /// The path is built once per instance from the executable's folder, naming the same file
        /// the login window creates and seeds.
        /// </summary>
        string connectionString = "Data Source=" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "psycho.db") + ";Version=3;";
        public void UpdateVideo(Video video)
        {
            try
            {

                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    string videoIdQuery = "SELECT id FROM video WHERE video_source = @VideoSource"; // Запрос для определения id выбранного видео
                    int id = -1;  // Устанавливаем значение по умолчанию

                    // Создаем команду для определения id выбранного видео
                    using (var command = new SQLiteCommand(videoIdQuery, connection))
                    {
                        command.Parameters.AddWithValue("VideoSource", video.FilePath);
                        // ExecuteScalar returns the first column of the first row, so if several
                        // rows share one source only the first id is updated.
                        object result = command.ExecuteScalar();
                        // ExecuteScalar returns null when no row matches. A FilePath differing in
                        // any character from the stored source, for example after the application
                        // folder moved, therefore stops here before any update.
                        if (result != null)
                        {
                            id = Convert.ToInt32(result); // Получаем id выбранного видео
                        }
                        else
                        {
                            MessageBox.Show("Видео с таким источником не найдено в базе данных.");
                            return;
                        }
                    }

                    // Запрос для обновления видео
                    string query = @"UPDATE video 
                                   SET video_name = @VideoName,
                                       video_image = @VideoImage, 
                                       video_description = @VideoDescription, 
                                       video_type = @VideoType
                                   WHERE id = @VideoId";

                    // Создаем команду для обновления видео
                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("VideoName", video.Name);
                        command.Parameters.AddWithValue("VideoImage", video.ImageSource);
                        command.Parameters.AddWithValue("VideoDescription", video.Description);
                        command.Parameters.AddWithValue("VideoType", video.Type);
                        command.Parameters.AddWithValue("VideoId", id); // Используем id для обновления

                        int rowsAffected = command.ExecuteNonQuery();
                        // Zero affected rows means the id found above no longer matched a row when
                        // the update ran.
                        if (rowsAffected > 0)
                        {
                            MessageBox.Show("Видео успешно обновлено в базе данных.");
                        }
                        else
                        {
                            MessageBox.Show("Ошибка при обновлении видео в базе данных.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
