// Stand-in replacement for the maker's DalleRex.CommonLib library: only the members this project calls.
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Message boxes for the library; here a plain Windows Forms message box.
	/// </summary>
	public static class ModelessMessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return MessageBox.Show(text, caption, buttons, icon, defaultButton);
		}
	}
}
