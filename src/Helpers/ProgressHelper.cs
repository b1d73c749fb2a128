using Installer.Enums;

namespace Installer.Helpers
{
    /// <summary>
    /// Turns the progress of one file into the progress of the whole operation.
    /// </summary>
    public static class ProgressHelper
    {
        /// <summary>
        /// Each file takes its share of the whole: Framework 0-20, Redistributables 20-40, Data 40-100;
        /// its download takes the first half of that share, its extraction the second.
        /// </summary>
        public static int GetTotalProgress(ExternalFileInfo file, int percents)
        {
            int start = 0;
            int share = 0;
            switch (file.Id)
            {
                case ExternalFilesEnum.Framework:
                    share = 20;
                    break;
                case ExternalFilesEnum.Redistributables:
                    start = 20;
                    share = 20;
                    break;
                case ExternalFilesEnum.Data:
                    start = 40;
                    share = 60;
                    break;
            }

            int filePercents = (file.IsDownloaded ? 50 : 0) + percents / 2;
            return start + share * filePercents / 100;
        }
    }
}
