/*
 * Holds the number of the system-info page being shown and raises a change notification only when
 * that number changes. One shared instance is reachable through the static pgm property.
 */
using System.Windows.Threading;
using Stylet;

namespace dravoLia.Lite.Common
{
    public class PageManager : PropertyChangedBase
    {
        private int systemInfoPage = 2;
        /// <summary>
        /// 系统信息--系统页显示
        /// </summary>
        public int SystemInfoPage
        {
            get { return systemInfoPage; }
            set
            {
                if (systemInfoPage == value) return;
                systemInfoPage = value;
                NotifyOfPropertyChange("SystemInfoPage");
            }
        }

        public PageManager()
        {
            // The field starts at 2, but every instance, the shared one included, ends up at 0
            // because this setter runs.
            this.SystemInfoPage = (int)SystemInfoPagEnum.SystemInfo;
        }

        public static PageManager pgm { get; set; } = new PageManager();
    }

}
