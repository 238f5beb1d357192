/*
 * Holds product settings with defaults, such as auto-save period 60000, event timeout 10000 and
 * backup off.
 */
namespace Garretor.Dispenser
{
    public class ProductConfig
    {
        public int AutoSavePeriod { get; set; } = 60000;
        public int EventTimeOut { get; set; } = 10000;
        public bool AutoBackup { get; set; } = false;
        public string Theme { get; set; } = "Dark";

        public int LogDays { get; set; } = -1;
    }
}
