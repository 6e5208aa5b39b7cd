/*
 * Plain settings record: password, recovery question number and answer, and flags for saving the
 * password, sound and touch display, plus startup and language strings.
 */
namespace Communication.Models
{
    public class ApplicationSettings
    {
        public string Password { get; set; }
        public int PassRecoveryQuestion { get; set; }
        public string PassRecoveryAnswer { get; set; }
        public bool SavePass { get; set; }
        public bool Sound { get; set; }
        public bool ShowTouch { get; set; }
        public string OnStartUpShow { get; set; }
        public string culturalLanguage { get; set; }
    }
}
