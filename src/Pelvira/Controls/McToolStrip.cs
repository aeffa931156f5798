using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls
{
	/// <summary>
	/// Класс панели инструментов PelviRa.
	/// </summary>
	public class McToolStrip : ToolStrip
	{
		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public McToolStrip()
		{
			// This renderer skips the toolbar border.
			Renderer = new ToolStripSystemRendererWithoutLine();
		}
		/// <summary>
		/// Позволяет убрать ложную обертку, из-за которой нельзя задавать
		/// местоположение элемента управления через Code Editor.
		/// </summary>
		[System.ComponentModel.Localizable(false)]
		public new System.Drawing.Point Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				base.Location = value;
			}
		}
	}
}
