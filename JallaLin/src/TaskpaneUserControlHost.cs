using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JallaLin
{
	/// <summary>
	/// The ProgId in this attribute must match the string that ProgId returns below.
	/// </summary>
	[ProgIdAttribute("MiveNo.Solidworks.Addin")]
    [ComVisibleAttribute(true)]
    public class TaskpaneUserControlHost : UserControl
	{
        /// <summary>
        /// Keep in step with the ProgIdAttribute value above.
        /// </summary>
        private const string MyProgId = "MiveNo.Solidworks.Addin";

		public static string ProgId
		{
			get { return MyProgId; }
		}

		private IContainer components = null;

		public TaskpaneUserControlHost()
		{
			// Declare the ElementHost control. It is used to let
			// Windows Presentation Foundation (WPF) controls interact
			// with the Windows Forms control.
			var customControlHost = new System.Windows.Forms.Integration.ElementHost();

			// Set the WPF user control to be hosted by the ElementHost control.
			customControlHost.Child = new MainForm();

			// Dock the ElementHost control to the parent Windows Forms control.
			customControlHost.Dock = DockStyle.Fill;
			// The UserControl is docked too, so the hosted WPF content fills the whole task pane
			// as well as this control.
			this.Dock = DockStyle.Fill;

			// Add the ElementHost control to the parent Windows Forms control, which is a UserControl element.
			// The UserControl element is the top-level control that is hosted in the Task Pane.
			this.Controls.Add(customControlHost);

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
