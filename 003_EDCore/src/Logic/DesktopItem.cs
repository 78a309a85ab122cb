using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Represents a Desktop item.
    /// </summary>
    public class DesktopItem : ITask
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopItem"/> class.
        /// </summary>
        /// <param name="type">the type of task</param>
        /// <param name="id">the id value for the task</param>
        /// <param name="module">the module the task exists in</param>
        /// <param name="name">the name for the task</param>
        public DesktopItem(TaskEnum.TaskType type, string id, string module, string name)
        {
            ID = id;
            TypeOfTask = type;
            Module = module;
            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopItem"/> class.
        /// </summary>
        public DesktopItem()
        {
        }

        /// <summary>
        /// Event for when the TimerAction is occurs.
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> PerformAction;

        /// <summary>
        /// Gets or sets the module for the Desktop Item.
        /// </summary>
        public string Module { get; protected set; }

        /// <summary>
        /// Gets or sets the id value for the Desktop Item.
        /// </summary>
        public string ID { get; protected set; }

        /// <summary>
        /// Gets or sets the name of the Desktop Item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a collection of actions.
        /// </summary>
        public List<Tuple<string, string>> Actions { get; set; } = new List<Tuple<string, string>>();

        /// <summary>
        /// Gets or sets the type of task for this Desktop Item.
        /// </summary>
        public TaskEnum.TaskType TypeOfTask { get; protected set; }

        /// <summary>
        /// Deserializes an object from the XML
        /// </summary>
        /// <typeparam name="T">type of item to create</typeparam>
        /// <param name="element">where to retrieve the data</param>
        /// <returns>returns null if the task information is wrong</returns>
        public static DesktopItem DeserializeFromXml<T>(XElement element)
            where T : DesktopItem, new()
        {
            // A new T is filled by the type's own override. On failure the whole object is dropped
            // and null is returned, so callers never see a half-read item.
            T result = new T();
            if (!result.DeserializeFromXmlInternal(element))
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Performs the task the item is supposed to do in the desktop environment.
        /// </summary>
        /// <param name="action">what action is taking place</param>
        public void PerformTask(string action)
        {
            SingleTypeCancelEventArgs<string> e = new SingleTypeCancelEventArgs<string>();
            e.Data = action;
            // Handlers get the action in Data. Cancel is not read afterwards, so setting it has no
            // effect here.
            PerformAction?.Invoke(this, e);
        }

        /// <summary>
        /// Serializes an object to XML
        /// </summary>
        /// <param name="element">where to store the data</param>
        /// <returns>true if serialization was successful</returns>
        public virtual bool SerializeToXml(XElement element)
        {
            bool success = true;
            element.Add
                (
                    new XElement("Module", Module),
                    new XElement("TypeOfTask", Enum.GetName(typeof(TaskEnum.TaskType), TypeOfTask)),
                    new XElement("Identifier", ID),
                    new XElement("Name", Name));

            return success;
        }

        /// <summary>
        /// Deserializes an object from the XML
        /// </summary>
        /// <param name="element">where to retrieve the data</param>
        /// <returns>returns false if the task information is wrong</returns>
        protected virtual bool DeserializeFromXmlInternal(XElement element)
        {
            bool isSuccess = false;

            // Module, TypeOfTask and Identifier are required and Name is not checked. Descendants
            // searches the whole subtree, and the first match in document order is used.
            if (element.Descendants("Module").Any() &&
                element.Descendants("TypeOfTask").Any() &&
                element.Descendants("Identifier").Any())
            {
                isSuccess = true;
                Module = element.Descendants("Module").First().Value;
                TaskEnum.TaskType type;
                if (Enum.TryParse(element.Descendants("TypeOfTask").First().Value, out type))
                {
                    TypeOfTask = type;
                }
                else
                {
                    // ID and Name are still read after a bad type, but the false result makes
                    // DeserializeFromXml discard the object.
                    isSuccess = false;
                }

                ID = element.Descendants("Identifier").First().Value;
                Name = element.Descendants("Name").First().Value;
            }

            return isSuccess;
        }
    }
}
