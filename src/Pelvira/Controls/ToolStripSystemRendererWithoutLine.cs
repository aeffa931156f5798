/*
 * System toolstrip renderer whose border override draws nothing, so strips it paints show no
 * border.
 */
using System.Windows.Forms;

namespace Pelvira.Controls
{
	public class ToolStripSystemRendererWithoutLine : ToolStripSystemRenderer
	{
		public ToolStripSystemRendererWithoutLine()
			: base()
		{
		}
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			//nothing
		}
	}
}
