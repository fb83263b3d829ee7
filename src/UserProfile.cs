/*
 * Holds a person's name, gender, birthdate, phone and email as plain strings, without change
 * notification.
 */
using System.Data.SQLite;

namespace TestConnectAI
{
    public class UserProfile
    {
        public string Name { get; set; }
        public string Gender { get; set; }
        public string Birthdate { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
