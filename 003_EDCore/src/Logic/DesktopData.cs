using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Represents the entire Desktop information.
    /// </summary>
    public abstract class DesktopData : INotifyPropertyChanged
    {
        /// <summary>
        /// Event for when a section is being refreshed.
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<DesktopEnum.Section>> RefreshData;

        /// <summary>
        /// Event for when a property is changing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Value for RSSFeed.
        /// </summary>
        private string rssFeed = "whatsnew";

        /// <summary>
        /// Gets or sets the RSS Feed.
        /// </summary>
        public string RSSFeed
        {
            get
            {
                return rssFeed;
            }

            set
            {
                SetField(ref rssFeed, value);
            }
        }

        /// <summary>
        /// Value for ShowRSSFeed.
        /// </summary>
        private bool isRSSShown = true;

        /// <summary>
        /// Gets or sets whether the RSS section is shown.
        /// </summary>
        public bool ShowRSSFeed
        {
            get
            {
                return isRSSShown;
            }

            set
            {
                // This guard keeps RefreshData from firing when the value is set to what it
                // already holds. SetField's own equality check cannot stop the refresh raised
                // below it.
                if (value != isRSSShown)
                {
                    SetField(ref isRSSShown, value);
                    OnRefreshData(DesktopEnum.Section.RSS);
                }
            }
        }

        /// <summary>
        /// Value for RefreshRate.
        /// </summary>
        private int refreshRate = 5;

        /// <summary>
        /// Gets or sets how to refresh the Desktop.
        /// </summary>
        public int RefreshRate
        {
            get
            {
                return refreshRate;
            }

            set
            {
                // No range is enforced, so zero or negative values are stored as given.
                SetField(ref refreshRate, value);
            }
        }

        /// <summary>
        /// Value for ShowDesktop.
        /// </summary>
        private bool showDesktop = true;

        /// <summary>
        /// Gets or sets the current state of visibility for the Desktop section.
        /// </summary>
        public bool ShowDesktop
        {
            get
            {
                return showDesktop;
            }

            set
            {
                SetField(ref showDesktop, value);
            }
        }

        /// <summary>
        /// Gets or sets the collection of Suppressed notifications for this desktop.
        /// </summary>
        protected List<DesktopItem> SuppressedItems { get; set; }

        /// <summary>
        /// Gets or sets the collection of Favorites for this desktop.
        /// </summary>
        protected ObservableCollection<DesktopItem> Favorites { get; set; } = new ObservableCollection<DesktopItem>();

        /// <summary>
        /// Gets or sets the collection of Queries for this desktop.
        /// </summary>
        protected ObservableCollection<DesktopItem> Queries { get; set; } = new ObservableCollection<DesktopItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopData"/> class.
        /// </summary>
        protected DesktopData()
        {
        }

        /// <summary>
        /// Sets the save method for the Desktop data.
        /// </summary>
        /// <returns>true if the save was successful</returns>
        public abstract bool Save();

        /// <summary>
        /// Creates a dialog and displays it with Desktop settings to allow changes.
        /// </summary>
        public abstract void ShowSettings();

        /// <summary>
        /// Checks to see if this item has been marked as suppressed.
        /// </summary>
        /// <param name="item">item to check</param>
        /// <returns>true if it is suppressed</returns>
        public virtual bool IsSuppressed(ITask item)
        {
            // A null SuppressedItems list means nothing is suppressed, so the check answers false
            // without creating the list.
            bool isSuppressed = false;
            if (SuppressedItems != null)
            {
                // An item matches on TypeOfTask, ID and Module, with ID and Module compared
                // ignoring case; Name and Actions play no part.
                isSuppressed = SuppressedItems.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && string.Equals(t.Module, item.Module, StringComparison.OrdinalIgnoreCase)) != null;
            }

            return isSuppressed;
        }

        /// <summary>
        /// Adds an item to the suppressed element.
        /// </summary>
        /// <param name="item">item to mark as suppressed</param>
        public virtual void Suppress(DesktopItem item)
        {
            // Suppressing an item that already matches is a no-op, so the list never holds two
            // entries for the same type, ID and module.
            if (!IsSuppressed(item))
            {
                // The list is created on first use only.
                if (SuppressedItems == null)
                {
                    SuppressedItems = new List<DesktopItem>();
                }

                SuppressedItems.Add(item);
            }
        }

        /// <summary>
        /// Adds an item to the Favorites section.
        /// </summary>
        /// <param name="item">item to add</param>
        public virtual void AddFavorite(DesktopItem item)
        {
            // All reads and writes of Favorites take this lock on the collection instance, so each
            // check-then-add runs as one step.
            lock (Favorites)
            {
                // A duplicate, meaning the same type, ID and module ignoring case, is ignored
                // rather than added again.
                if (Favorites.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && t.Module.Equals(item.Module, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    Favorites.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes a favorite.
        /// </summary>
        /// <param name="item">favorite to remove</param>
        /// <returns>true if the item is removed</returns>
        public virtual bool RemoveFavorite(DesktopItem item)
        {
            bool result = false;

            lock (Favorites)
            {
                // The removed instance is the one stored, found by type, ID and module, which need
                // not be the instance passed in.
                DesktopItem itemToRemove = Favorites.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && t.Module.Equals(item.Module, StringComparison.OrdinalIgnoreCase));
                if (itemToRemove != null)
                {
                    result = Favorites.Remove(itemToRemove);
                }
                else
                {
                    // Set to true so that things can add
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the favorites for the specified module.
        /// </summary>
        /// <param name="module">module to get favorites for</param>
        /// <returns>collection of favorites for a module</returns>
        public DesktopItem[] GetFavorites(string module)
        {
            DesktopItem[] result = null;

            lock (Favorites)
            {
                // A copy is taken inside the lock so callers can enumerate it while Favorites
                // keeps changing; a null module matches only favorites whose Module is null.
                result = Favorites.Where(t => string.Equals(t.Module, module, StringComparison.OrdinalIgnoreCase)).ToArray();
            }

            return result;
        }

        /// <summary>
        /// Returns whether an item is a recorded favorite.
        /// </summary>
        /// <param name="item">item to check for</param>
        /// <returns>true if this item is a favorite</returns>
        public bool IsFavorite(DesktopItem item)
        {
            bool result = false;

            lock (Favorites)
            {
                // Uses the same type, ID and module match as AddFavorite, so IsFavorite is true
                // exactly when AddFavorite would skip the item.
                result = Favorites.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && t.Module.Equals(item.Module, StringComparison.OrdinalIgnoreCase)) != null;
            }

            return result;
        }

        /// <summary>
        /// Adds an item to the Queries section.
        /// </summary>
        /// <param name="item">item to add</param>
        public virtual void AddQuery(DesktopItem item)
        {
            lock (Queries)
            {
                // A duplicate, meaning the same type, ID and module ignoring case, is ignored
                // rather than added again.
                if (Queries.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && t.Module.Equals(item.Module, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    Queries.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes a saved query.
        /// </summary>
        /// <param name="item">saved query to remove</param>
        /// <returns>true if the item is removed</returns>
        public virtual bool RemoveQuery(DesktopItem item)
        {
            bool result = false;

            lock (Queries)
            {
                // The removed instance is the one stored, found by type, ID and module, which need
                // not be the instance passed in.
                DesktopItem itemToRemove = Queries.FirstOrDefault(t => t.TypeOfTask == item.TypeOfTask && t.ID.Equals(item.ID, StringComparison.OrdinalIgnoreCase) && t.Module.Equals(item.Module, StringComparison.OrdinalIgnoreCase));
                if (itemToRemove != null)
                {
                    result = Queries.Remove(itemToRemove);
                }
                else
                {
                    // Set to true so that things can add
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces a query.
        /// </summary>
        /// <param name="item">query to replace</param>
        /// <returns>true if the query is replaced</returns>
        public virtual bool ReplaceQuery(DesktopItem item)
        {
            bool result = false;

            lock (Queries)
            {
                // Matches on ID and Module only, ignoring case; TypeOfTask is not compared, so the
                // replacement may carry a different type. Only the first match is replaced, and
                // false means nothing was stored.
                for (int index = 0; index < Queries.Count; index++)
                {
                    if (string.Equals(Queries[index].ID, item.ID, StringComparison.OrdinalIgnoreCase) && string.Equals(Queries[index].Module, item.Module, StringComparison.OrdinalIgnoreCase))
                    {
                        // Setting by index raises a Replace change on the ObservableCollection
                        // rather than a Remove and an Add.
                        Queries[index] = item;
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the Queries for the specified module.
        /// </summary>
        /// <param name="module">module to get queries for</param>
        /// <returns>collection of queries for a module</returns>
        public DesktopItem[] GetQueries(string module)
        {
            DesktopItem[] result = null;

            lock (Queries)
            {
                // A copy is taken inside the lock so callers can enumerate it while Queries keeps
                // changing.
                result = Queries.Where(t => string.Equals(t.Module, module, StringComparison.OrdinalIgnoreCase)).ToArray();
            }

            return result;
        }

        /// <summary>
        /// Refreshes a section.
        /// </summary>
        /// <param name="section">section to refresh</param>
        /// <returns>true if the section is allowed to be refreshed</returns>
        public bool OnRefreshData(DesktopEnum.Section section)
        {
            // Every handler shares one args object, so the answer is the Cancel value left by the
            // last handler to run.
            SingleTypeCancelEventArgs<DesktopEnum.Section> e = new SingleTypeCancelEventArgs<DesktopEnum.Section>();
            e.Data = section;
            e.Cancel = false;
            RefreshData?.Invoke(this, e);
            // With no handlers attached, the refresh is always allowed.
            return !e.Cancel;
        }

        /// <summary>
        /// Sets a field to be updated.
        /// </summary>
        /// <typeparam name="T">type of object</typeparam>
        /// <param name="field">field to modify</param>
        /// <param name="value">value to modify field with</param>
        /// <param name="propertyname">name of property</param>
        /// <returns>true if field is able to be modified</returns>
        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyname = null)
        {
            // Equal values return false and raise no PropertyChanged, so bindings are not told
            // about changes that did not happen.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // propertyname is filled by CallerMemberName with the calling property's name, for
            // example "RSSFeed" from the RSSFeed setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
            return true;
        }
    }
}
