/*
 * Shows a dialog with four buttons, each beside a bordered explanatory label, for choosing which
 * kind of watchlist to create. All four buttons share one click handler, which stores the clicked
 * button's tab index in ButtonID and sets the dialog result to OK, so ButtonID holds a choice once
 * the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EllaRel.WatchListLibrary
{
    internal class FormNewWatchlist
        : Form
    {
        public int ButtonID = 0;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblDynamic;
        private System.Windows.Forms.Button btnDynamic;
        private System.Windows.Forms.Label lblStatic;
        private System.Windows.Forms.Button btnStatic;
        private System.Windows.Forms.Label lblSet;
        private System.Windows.Forms.Button BtnSet;
        private System.Windows.Forms.Label lblDefaults;
        private System.Windows.Forms.Button btnDefaults;
        private System.Windows.Forms.ToolTip toolTip1;

        public FormNewWatchlist()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The tab index identifies the choice: 0 Dynamic, 1 Static, 2 Set, 3 Defaults. Changing
        /// the tab order changes the reported choice.
        /// </summary>
        private void btn_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            ButtonID = button.TabIndex;
            this.DialogResult = DialogResult.OK;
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
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EllaRel.WatchListLibrary.FormNewWatchlist));
		this.lblDynamic = new System.Windows.Forms.Label();
		this.btnDynamic = new System.Windows.Forms.Button();
		this.lblStatic = new System.Windows.Forms.Label();
		this.btnStatic = new System.Windows.Forms.Button();
		this.lblSet = new System.Windows.Forms.Label();
		this.BtnSet = new System.Windows.Forms.Button();
		this.lblDefaults = new System.Windows.Forms.Label();
		this.btnDefaults = new System.Windows.Forms.Button();
		this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.SuspendLayout();
		// 
		// lblDynamic
		// 
		this.lblDynamic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.lblDynamic.Location = new System.Drawing.Point(209, 38);
		this.lblDynamic.Name = "lblDynamic";
		this.lblDynamic.Size = new System.Drawing.Size(264, 67);
		this.lblDynamic.TabIndex = 4;
		this.lblDynamic.Text = "Dynamic watchlists follow a set of rules to determine the constituents. Over time" +
    ", the contents of such dynamic watchlists will vary according to the rules defin" +
    "ed.";
		// 
		// btnDynamic
		// 
		this.btnDynamic.BackColor = System.Drawing.SystemColors.Control;
		this.btnDynamic.FlatAppearance.BorderSize = 10;
		this.btnDynamic.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnDynamic.Location = new System.Drawing.Point(43, 51);
		this.btnDynamic.Name = "btnDynamic";
		this.btnDynamic.Size = new System.Drawing.Size(126, 40);
		this.btnDynamic.TabIndex = 0;
		this.btnDynamic.Text = "Dynamic";
		this.toolTip1.SetToolTip(this.btnDynamic, "Open dynamic watchlist generation screen");
		this.btnDynamic.UseVisualStyleBackColor = false;
		this.btnDynamic.Click += new System.EventHandler(this.btn_Click);
		// 
		// lblStatic
		// 
		this.lblStatic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.lblStatic.Location = new System.Drawing.Point(209, 139);
		this.lblStatic.Name = "lblStatic";
		this.lblStatic.Size = new System.Drawing.Size(264, 67);
		this.lblStatic.TabIndex = 5;
		this.lblStatic.Text = "Static watchlists have a user-defined set of constituents. The contents of static" +
    " watchlists do not change.";
		// 
		// btnStatic
		// 
		this.btnStatic.BackColor = System.Drawing.SystemColors.Control;
		this.btnStatic.FlatAppearance.BorderSize = 10;
		this.btnStatic.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnStatic.Location = new System.Drawing.Point(43, 152);
		this.btnStatic.Name = "btnStatic";
		this.btnStatic.Size = new System.Drawing.Size(126, 40);
		this.btnStatic.TabIndex = 1;
		this.btnStatic.Text = "Static";
		this.toolTip1.SetToolTip(this.btnStatic, "Open static watchlist generation screen");
		this.btnStatic.UseVisualStyleBackColor = false;
		this.btnStatic.Click += new System.EventHandler(this.btn_Click);
		// 
		// lblSet
		// 
		this.lblSet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.lblSet.Location = new System.Drawing.Point(209, 240);
		this.lblSet.Name = "lblSet";
		this.lblSet.Size = new System.Drawing.Size(264, 67);
		this.lblSet.TabIndex = 6;
		this.lblSet.Text = "Sets are pre-defined collections of watchlists. They cannot be modified but they " +
    "can be cloned.";
		// 
		// BtnSet
		// 
		this.BtnSet.BackColor = System.Drawing.SystemColors.Control;
		this.BtnSet.FlatAppearance.BorderSize = 10;
		this.BtnSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.BtnSet.Location = new System.Drawing.Point(43, 253);
		this.BtnSet.Name = "BtnSet";
		this.BtnSet.Size = new System.Drawing.Size(126, 40);
		this.BtnSet.TabIndex = 2;
		this.BtnSet.Text = "Set";
		this.BtnSet.UseVisualStyleBackColor = false;
		this.BtnSet.Click += new System.EventHandler(this.btn_Click);
		// 
		// lblDefaults
		// 
		this.lblDefaults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.lblDefaults.Location = new System.Drawing.Point(209, 341);
		this.lblDefaults.Name = "lblDefaults";
		this.lblDefaults.Size = new System.Drawing.Size(264, 67);
		this.lblDefaults.TabIndex = 7;
		this.lblDefaults.Text = "This creates the default Alvolix watchlists that were originally available at ins" +
    "tallation time. If you have deleted any of the original Alvolix watchlists and w" +
    "ant them back, click this button.";
		// 
		// btnDefaults
		// 
		this.btnDefaults.BackColor = System.Drawing.SystemColors.Control;
		this.btnDefaults.FlatAppearance.BorderSize = 10;
		this.btnDefaults.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnDefaults.Location = new System.Drawing.Point(43, 354);
		this.btnDefaults.Name = "btnDefaults";
		this.btnDefaults.Size = new System.Drawing.Size(126, 40);
		this.btnDefaults.TabIndex = 3;
		this.btnDefaults.Text = "Defaults";
		this.btnDefaults.UseVisualStyleBackColor = false;
		this.btnDefaults.Click += new System.EventHandler(this.btn_Click);
		// 
		// toolTip1
		// 
		this.toolTip1.AutoPopDelay = 10000;
		this.toolTip1.InitialDelay = 500;
		this.toolTip1.ReshowDelay = 100;
		// 
		// FormNewWatchlist
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(534, 461);
		this.Controls.Add(this.lblDefaults);
		this.Controls.Add(this.btnDefaults);
		this.Controls.Add(this.lblSet);
		this.Controls.Add(this.BtnSet);
		this.Controls.Add(this.lblStatic);
		this.Controls.Add(this.btnStatic);
		this.Controls.Add(this.lblDynamic);
		this.Controls.Add(this.btnDynamic);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "FormNewWatchlist";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Create New Watchlist";
		this.ResumeLayout(false);

        }
    }
}
