/*
 * Defines an empty 380 by 352 form with no controls; the constructor only applies the scaling,
 * size and title set up below.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EllaRel.WatchListLibrary
{
    internal class DebugPanel
        : Form
    {
        private System.ComponentModel.IContainer components;

        public DebugPanel()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Frees the component container only when disposing and when it exists.
        /// </summary>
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
            this.SuspendLayout();
            // 
            // DebugPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 352);
            this.Name = "DebugPanel";
            this.Text = "DebugPanel";
            this.ResumeLayout(false);
        }
    }
}
