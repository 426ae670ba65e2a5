namespace BrataRen.LockerLibrary.Services.Analytics
{
    /// <summary>
    /// The ids that every analytics event carries.
    /// </summary>
    public class GAConfig
    {
        public string ApplicationId { get; set; }
        public string UserUniqueId { get; set; }
        public string ApplicationVersion { get; set; }
        public string IDFA { get; set; }
    }
}
