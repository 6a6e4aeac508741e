/*
 * Holds shared pixel sizes for an apps grid: cell size, top offset, icon panel, icon and name
 * label. Each size is a static read-write property, so a change made by any caller is seen by
 * every later reader.
 */
namespace Ixvira.SmartRevit.Models
{
    public static class AppsGridDisplayModel
    {
        private static int rowHeight = 70;
        private static int columnWidth = 80;
        /// <summary>
        /// Copies columnWidth once, when the type initializes (80, because initializers run in
        /// textual order); setting AppWidth later does not change this value.
        /// </summary>
        private static int topSpacingWidth = columnWidth;
        private static int topSpacingHeight = 20;

        private static int iconPanelWidth = 48;
        private static int iconPanelHeight = 48;

        private static int iconWidth = 48;
        private static int iconHeight = 48;

        private static int appNameWidth = 80;
        private static int appNameHeight = 16;

        public static int IconPanelWidth { get => iconPanelWidth; set => iconPanelWidth = value; }
        public static int IconPanelHeight { get => iconPanelHeight; set => iconPanelHeight = value; }
        public static int AppNameWidth { get => appNameWidth; set => appNameWidth = value; }
        public static int AppNameHeight { get => appNameHeight; set => appNameHeight = value; }
        public static int IconWidth { get => iconWidth; set => iconWidth = value; }
        public static int IconHeight { get => iconHeight; set => iconHeight = value; }
        public static int TopSpacingWidth { get => topSpacingWidth; set => topSpacingWidth = value; }
        public static int TopSpacingHeight { get => topSpacingHeight; set => topSpacingHeight = value; }
        /// <summary>
        /// AppHeight and AppWidth read and write the row and column fields; any value is stored as
        /// given, including zero or negative.
        /// </summary>
        public static int AppHeight { get => rowHeight; set => rowHeight = value; }
        public static int AppWidth { get => columnWidth; set => columnWidth = value; }
    }
}
