/*
 * Button with a fixed integer ID, a single call to place and size it, and properties that attach
 * mouse handlers as they are set.
 */
using System.Windows.Forms;

namespace NineBtnCtrl
{
    public class Btn9Button : Button
    {
        private int btnID;
        private System.Windows.Forms.MouseEventHandler mousedown, mouseup, mousemove;
        /// <summary>
        /// The ID is fixed here and can only be read afterwards, through BtnID.
        /// </summary>
        public Btn9Button(int ID) : base()
        {
            this.btnID = ID;
        }

        public void SetDimens(int x, int y, int wid, int ht)
        {
            this.Left = x;
            this.Top = y;
            this.Width = wid;
            this.Height = ht;
        }
        public int BtnID
        {
            get { return btnID; }
        }

        /// <summary>
        /// Each set adds the new handler without removing the previous one, so setting twice leaves
        /// both subscribed, while the getter returns only the latest.
        /// </summary>
        public System.Windows.Forms.MouseEventHandler BtnMouseDown
        {
            get { return mousedown; }
            set
            {
                mousedown = value;
                this.MouseDown += mousedown;
            }
        }

        public System.Windows.Forms.MouseEventHandler BtnMouseUp
        {
            get { return mouseup; }
            set
            {
                mouseup = value;
                this.MouseUp += mouseup;
            }
        }

        public System.Windows.Forms.MouseEventHandler BtnMouseMove
        {
            get { return mousemove; }
            set
            {
                mousemove = value;
                this.MouseMove += mousemove;
            }
        }
    }
}
