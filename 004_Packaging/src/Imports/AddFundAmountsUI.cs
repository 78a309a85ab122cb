/*
 * Options panel for the import with one public checkbox, which AddFundAmounts.Run reads to decide
 * whether imported funds are listed in the report.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports {
	public class AddFundAmountsUI : UserControl {
		public AddFundAmountsUI() {
			InitializeComponent();

			// Runs after InitializeComponent so the checkbox already exists when the data
			// dictionary initializes the panel's fields.
			ApplicationObjects.DataDictionary.InitAllFields(this);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkBox1.Location = new System.Drawing.Point(0, 0);
			this.checkBox1.Margin = new System.Windows.Forms.Padding(2);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(292, 17);
			this.checkBox1.TabIndex = 1;
			this.checkBox1.Text = "P.L.PrintImpFunds";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// AddFundAmountsUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBox1);
			this.Name = "AddFundAmountsUI";
			this.Size = new System.Drawing.Size(292, 27);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region System generated
		private IContainer components;
		public CheckBox checkBox1;
		#endregion
	}
}
