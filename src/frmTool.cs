/*
 * Base form through which the main window drives each tool: status events, connection state and
 * disposal.
 */
using System.Windows.Forms;

namespace VelreNex
{
	/// <summary>
	/// 调试工具窗体的基类, 主窗体通过它管理每个工具.
	/// </summary>
	public abstract class frmTool : Form
	{
		public abstract event StatusChangeHandler StatusChange;

		public abstract void DisposeTool();

		public abstract bool GetConnect();
	}
}
