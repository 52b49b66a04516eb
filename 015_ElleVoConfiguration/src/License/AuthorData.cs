namespace ElleVo.Configuration.License
{
    /// <summary>
    /// The software's author, named in licence messages as the contact for acquiring a licence.
    /// </summary>
    public class AuthorData
    {
        /// <summary>
        /// Author data of 4MelbeVel, the author of NavView.
        /// </summary>
        public static AuthorData AuthorData4MelbeVel { get; } = new AuthorData
        {
            SupportEmail = "support@4melbevel.example"
        };

        public string SupportEmail { get; set; }
    }
}
