/*
 * Defines a window as an APPLICATION subclass that reuses its title storage, placeholder
 * attributes and property routing, and adds placeholder MDI, MODAL, GRAY, TOOLBOX, DOCK and DOCKED
 * attributes.
 */
using Clarion.Controls.Reports;
namespace Clarion.Controls.Windows
{
    public class WINDOW : APPLICATION
    {
        public WINDOW([ClaDefaultValueAttribute("")] string title)
            : base(title)
        {
        }
        /// <summary>
        /// Hides APPLICATION.GetValidator with a plain CGenericValidator. A window declaration is
        /// therefore not limited to menu bar and toolbar children, and may use extra attribute
        /// names such as MDI, MODAL, COLOR, DROPID and the docking attributes.
        /// </summary>
        public static CValidator GetValidator()
        {
            CGenericValidator val = new CGenericValidator(typeof(WINDOW), true, new object[] {
                    "WINDOW",
                    "AT",
                    "CENTER",
                    "SYSTEM",
                    "MAX",
                    "ICON",
                    "STATUS",
                    "HLP",
                    "CURSOR",
                    "MDI",
                    "MODAL",
                    "MASK",
                    "FONT",
                    "GRAY",
                    "TIMER",
                    "ALRT",
                    "ICONIZE",
                    "MAXIMIZE",
                    "MSG",
                    "PALETTE",
                    "DROPID",
                    "IMM",
                    "AUTO",
                    "COLOR",
                    "TOOLBOX",
                    "DOCK",
                    "DOCKED",
                    "LAYOUT",
                    "WALLPAPER",
                    new string[] {"TILED", "CENTERED" },
                    new string[] {"HSCROLL","VSCROLL","HVSCROLL" },
                    new string[] {"DOUBLE","NOFRAME","RESIZE" }
                    }
                    );
            return val;
        }
        /// <summary>
        /// Like the inherited attributes, these always read false and discard any value assigned.
        /// </summary>
        [ClaAttribute]
        public bool MDI { get { return false; } set { } }
        [ClaAttribute]
        public bool MODAL { get { return false; } set { } }
        [ClaAttribute]
        public bool GRAY { get { return false; } set { } }
        [ClaAttribute]
        public bool TOOLBOX { get { return false; } set { } }
        [ClaAttribute]
        public bool DOCK { get { return false; } set { } }
        [ClaAttribute]
        public bool DOCKED { get { return false; } set { } }
    }
}
