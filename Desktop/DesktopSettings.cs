using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DradaVia.ED.Gov.Desktop
{
    /// <summary>
    /// The user's desktop settings, kept in an XML file.
    /// </summary>
    public class DesktopSettings : DesktopData
    {
        /// <summary>
        /// Creates the settings kept in a file
        /// </summary>
        private DesktopSettings(string filename)
        {
            Filename = filename;
        }

        /// <summary>
        /// File the settings are kept in
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Reads the settings from their file; a missing file gives the defaults
        /// </summary>
        public static DesktopSettings Load(string filename)
        {
            DesktopSettings settings = new DesktopSettings(filename);
            if (File.Exists(filename))
            {
                XElement root = XDocument.Load(filename).Root;
                settings.ShowDesktop = (bool?)root.Element("ShowDesktop") ?? true;
                settings.RefreshRate = (int?)root.Element("RefreshRate") ?? 5;
                settings.ShowRSSFeed = (bool?)root.Element("ShowRSSFeed") ?? true;
                settings.RSSFeed = (string)root.Element("RSSFeed") ?? settings.RSSFeed;
                ReadItems(root.Element("Favorites")).ForEach(settings.Favorites.Add);
                ReadItems(root.Element("Queries")).ForEach(settings.Queries.Add);
                settings.SuppressedItems = ReadItems(root.Element("Suppressed"));
            }

            return settings;
        }

        /// <summary>
        /// Writes the settings to their file
        /// </summary>
        public override bool Save()
        {
            XElement root = new XElement(
                "Desktop",
                new XElement("ShowDesktop", ShowDesktop),
                new XElement("RefreshRate", RefreshRate),
                new XElement("ShowRSSFeed", ShowRSSFeed),
                new XElement("RSSFeed", RSSFeed),
                WriteItems("Favorites", Favorites),
                WriteItems("Queries", Queries),
                WriteItems("Suppressed", SuppressedItems ?? new List<DesktopItem>()));
            new XDocument(root).Save(Filename);
            return true;
        }

        /// <summary>
        /// Lets the user change the settings
        /// </summary>
        public override void ShowSettings()
        {
            using (Form form = new Form { Text = "Desktop Settings", Width = 420, Height = 320, StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = this, ToolbarVisible = false, HelpVisible = false });
                form.ShowDialog();
            }

            Save();
            OnRefreshData(DesktopEnum.Section.All);
        }

        /// <summary>
        /// Reads the items of a section: queries come back as DesktopQuery
        /// </summary>
        private static List<DesktopItem> ReadItems(XElement section)
        {
            return (section?.Elements("Item") ?? Enumerable.Empty<XElement>())
                .Select(e => (string)e.Element("TypeOfTask") == TaskEnum.TaskType.Query.ToString() ? DesktopItem.DeserializeFromXml<DesktopQuery>(e) : DesktopItem.DeserializeFromXml<DesktopItem>(e))
                .Where(i => i != null)
                .ToList();
        }

        /// <summary>
        /// Writes the items of a section
        /// </summary>
        private static XElement WriteItems(string name, IEnumerable<DesktopItem> items)
        {
            XElement section = new XElement(name);
            foreach (DesktopItem item in items)
            {
                XElement element = new XElement("Item");
                item.SerializeToXml(element);
                section.Add(element);
            }

            return section;
        }
    }
}
