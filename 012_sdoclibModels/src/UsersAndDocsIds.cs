using System;

namespace sdoc_lib.Models
{
    /// <summary>
    /// Класс для возвращения данных о частично выгружаных пользователях
    /// </summary>
    public class UsersAndDocsIds : Isdoc_lib.ExClasses.IUsersAndDocsIds
    {
        /// <summary>
        /// One user id paired with one document id.
        /// </summary>
        public Guid UserId { get; set; }
        public Guid DocId { get; set; }
    }
}
