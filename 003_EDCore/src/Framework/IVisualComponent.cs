using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A screen a module offers to the desktop.
    /// </summary>
    public interface IVisualComponent
    {
        /// <summary>
        /// Name shown for the component
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Icon shown for the component
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// The user interface of the component
        /// </summary>
        /// <returns>Control to host</returns>
        UserControl GetInterface();

        /// <summary>
        /// Tells the component it becomes active or inactive
        /// </summary>
        /// <param name="state">the new state</param>
        /// <returns>True if the change is allowed</returns>
        bool ActiveStateChanged(VisualComponentEnum.ActivationState state);

        /// <summary>
        /// Runs the component's action
        /// </summary>
        /// <returns>True if the component ran</returns>
        bool Run();

        /// <summary>
        /// Shows the help of the component
        /// </summary>
        void DisplayHelp();
    }
}
