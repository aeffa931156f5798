using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
	/// <summary>
	/// Содержит информацию о событии <see cref="CordLine.MouseDown"/>
	/// </summary>
	public class CordLineMouseEventArgs : MouseEventArgs
	{
		/// <summary>
		/// Возвращает значение, определяющие, что именно было нажато
		/// </summary>
		public CordLineMouseDownMode Mode
		{
			get;
			private set;
		}
		/// <summary>
		/// Инициализирует новый экземпляр <see cref="CordLineMouseEventArgs"/>
		/// </summary>
		/// <param name="prototype">Системные данные события</param>
		/// <param name="mode">Метаданные события</param>
		public CordLineMouseEventArgs(MouseEventArgs prototype, CordLineMouseDownMode mode)
			: base(prototype.Button, prototype.Clicks, prototype.X, prototype.Y, prototype.Delta)
		{
			Mode = mode;
		}
	}
}
