/*
 * Adds no behaviour of its own; the constructor passes parent, width and title to CordLineItem.
 */
namespace Renlelia.GUI.Controls
{
    using System;
    using System.Drawing.Drawing2D;

    public class Column : CordLineItem
    {
        public Column(
          CordLine parent,
          float width,
          String title)
            : base(parent, width, title)
        {
        }

    }
}
