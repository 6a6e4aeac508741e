// Stand-in for Revit's ribbon API (RevitAPIUI.dll, Autodesk.Revit.UI): panels, push buttons and the
// data they are made from. Each panel and button is backed by its Autodesk.Windows counterpart, so
// the add-in finds, hides and shows them through ComponentManager.Ribbon as in Revit.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name, string text)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The item name must not be empty.", "name");
            }
            Name = name;
            Text = text;
        }

        internal string Name { get; private set; }

        /// <summary>
        /// Internal here, where Revit's RibbonItemData lets add-ins read and set Text.
        /// </summary>
        internal string Text { get; private set; }
    }

    /// <summary>
    /// Images are kept in object fields, so this class loads without WPF.
    /// </summary>
    public abstract class ButtonData : RibbonItemData
    {
        internal object largeImage;

        internal object image;

        internal ButtonData(string name, string text)
            : base(name, text)
        {
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)largeImage; }
            set { largeImage = value; }
        }

        public ImageSource Image
        {
            get { return (ImageSource)image; }
            set { image = value; }
        }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        internal string AssemblyName { get; private set; }

        internal string ClassName { get; private set; }

        public string AvailabilityClassName { get; set; }
    }

    /// <summary>
    /// Revit's RibbonPanel also has Title, Visible and Enabled; this one keeps only its name, its
    /// tab and the push buttons added to it.
    /// </summary>
    public class RibbonPanel
    {
        private readonly string tabName;

        private readonly string name;

        private readonly Autodesk.Windows.RibbonPanel windowsPanel;

        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name, Autodesk.Windows.RibbonPanel windowsPanel)
        {
            this.tabName = tabName;
            this.name = name;
            this.windowsPanel = windowsPanel;
        }

        public string Name
        {
            get { return name; }
        }

        internal string TabName
        {
            get { return tabName; }
        }

        /// <summary>
        /// Only push buttons exist in the stand-in. Item names must be unique within the panel
        /// (ArgumentException otherwise, as in Revit).
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (itemData == null)
            {
                throw new ArgumentNullException("itemData");
            }
            PushButtonData pushButtonData = itemData as PushButtonData;
            if (pushButtonData == null)
            {
                throw new ArgumentException("Only push buttons can be added in this stand-in.", "itemData");
            }
            foreach (RibbonItem item in items)
            {
                if (item.Name == itemData.Name)
                {
                    throw new ArgumentException("An item named \"" + itemData.Name + "\" already exists in this panel.", "itemData");
                }
            }

            Autodesk.Windows.RibbonItem windowsItem = new Autodesk.Windows.RibbonItem();
            windowsItem.Name = itemData.Name;
            windowsItem.Text = itemData.Text;
            windowsItem.Id = "CustomCtrl_%CustomCtrl_%" + tabName + "%" + name + "%" + itemData.Name;
            windowsPanel.Source.Items.Add(windowsItem);

            PushButton button = new PushButton(pushButtonData, windowsItem);
            items.Add(button);
            return button;
        }

        public IList<RibbonItem> GetItems()
        {
            return new List<RibbonItem>(items);
        }
    }

    /// <summary>
    /// The item's text lives on its Autodesk.Windows item, so a change shows in both.
    /// </summary>
    public class RibbonItem
    {
        private readonly string name;

        private readonly Autodesk.Windows.RibbonItem windowsItem;

        internal RibbonItem(string name, Autodesk.Windows.RibbonItem windowsItem)
        {
            this.name = name;
            this.windowsItem = windowsItem;
        }

        public string Name
        {
            get { return name; }
        }

        public string ItemText
        {
            get { return windowsItem.Text; }
            set { windowsItem.Text = value; }
        }
    }

    /// <summary>
    /// Images are kept in object fields, so this class loads without WPF.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        internal object largeImage;

        internal object image;

        internal RibbonButton(string name, Autodesk.Windows.RibbonItem windowsItem)
            : base(name, windowsItem)
        {
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)largeImage; }
            set { largeImage = value; }
        }

        public ImageSource Image
        {
            get { return (ImageSource)image; }
            set { image = value; }
        }
    }

    public class PushButton : RibbonButton
    {
        private readonly string className;

        private readonly string assemblyName;

        private readonly string availabilityClassName;

        internal PushButton(PushButtonData data, Autodesk.Windows.RibbonItem windowsItem)
            : base(data.Name, windowsItem)
        {
            className = data.ClassName;
            assemblyName = data.AssemblyName;
            availabilityClassName = data.AvailabilityClassName;
            largeImage = data.largeImage;
            image = data.image;
        }

        public string ClassName
        {
            get { return className; }
        }

        public string AssemblyName
        {
            get { return assemblyName; }
        }

        /// <summary>
        /// Read-only here; Revit's PushButton also lets AvailabilityClassName be set after the
        /// button is created.
        /// </summary>
        public string AvailabilityClassName
        {
            get { return availabilityClassName; }
        }
    }
}
