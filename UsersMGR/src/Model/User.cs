using System;

namespace UsersMGR.Model
{
    /// <summary>
    /// A row of the SQL Server table users.
    /// </summary>
    public class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Role { get; set; }
        public string Comment { get; set; }
        public bool Isblocked { get; set; }
        public bool IsRemote { get; set; }
    }
}
