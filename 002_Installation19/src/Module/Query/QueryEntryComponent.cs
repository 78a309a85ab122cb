using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The query tool of the Queries page: builds criteria on the query fields of a module's query, saves and
    /// opens saved queries, runs them and lists the students they select.
    /// </summary>
    public class QueryEntryComponent : IVisualComponent, IDisposable
    {
        private QueryToolUI userInterface;
        private bool disposedValue;

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("B.L.QueryTool"); }
        }

        public Image Icon
        {
            get { return null; }
        }

        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new QueryToolUI();
            }

            return this.userInterface;
        }

        /// <summary>
        /// Lets the tool be left once criteria not saved are saved or dropped
        /// </summary>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return state == VisualComponentEnum.ActivationState.Active || this.userInterface == null || !this.userInterface.CheckForChanges();
        }

        /// <summary>
        /// Runs the query shown and lists the records it selects
        /// </summary>
        /// <returns>True if the query ran</returns>
        public bool Run()
        {
            return this.userInterface != null && this.userInterface.RunQuery();
        }

        public void DisplayHelp()
        {
            Genlib.ShowHelp(this.GetInterface(), "B");
        }

        public void Dispose()
        {
            if (!this.disposedValue)
            {
                if (this.userInterface != null)
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }

                this.disposedValue = true;
            }
        }
    }
}
