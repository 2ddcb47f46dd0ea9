/*
 * Lets a user edit a numeric bit mask through a checkbox list, where each listed subscription owns
 * one bit position. The constructor parses the given string into plu, then setChecked ticks each
 * record whose bit is set and loads the list. Every check change rewrites tb with the sum of two
 * to the power of each checked bit. Save copies tb into PlastUpdate and closes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using BrightIdeasSoftware;
using Microsoft.Win32;

namespace EllaRel.WatchListLibrary
{
	class FormPlastUpdate : Form
	{
		public string PlastUpdate;

		uint plu;

		private System.ComponentModel.IContainer components;

		private OLVColumn olvColumn1;
		private ObjectListView lv;
		private TextBox tb;
		private GroupBox gb;
		private Button btnPcodeSave;
		private Button btnRegLoad;

		List<Rec> plas = new List<Rec>();

		public FormPlastUpdate(string plaStr)
		{
			InitializeComponent();

			PlastUpdate = plaStr;
			tb.Text = plaStr;
			// Throws unless the string is a whole number in unsigned 32-bit range.
			plu = Convert.ToUInt32(plaStr);

			plas.Add(new Rec("ASX", 0));
			plas.Add(new Rec("CA", 1));
			plas.Add(new Rec("US", 2));
			plas.Add(new Rec("ASX Delisted Platinum", 3));
			plas.Add(new Rec("US Delisted 1990 Platinum", 4));
			plas.Add(new Rec("US Delisted 1950 Diamond", 5));
			plas.Add(new Rec("Futures", 6));
			plas.Add(new Rec("Forex", 7));
			plas.Add(new Rec("Alvolix Internal (Test, Collect, Monitor)", 8));
			plas.Add(new Rec("CA Delisted Platinum", 9));
			plas.Add(new Rec("US OTC", 10));
			plas.Add(new Rec("ASX Derivatives", 11));
			plas.Add(new Rec("Continuous Futures", 12));
			plas.Add(new Rec("US Extras", 13));
			plas.Add(new Rec("ASX Extras", 14));
			plas.Add(new Rec("CA Extras", 15));
			// Bits 16 to 18 have no entry, so any set in plu vanish from tb on the next check
			// change.
			plas.Add(new Rec("World Indices", 19));

			setChecked();
		}

		void setChecked()
        {
			foreach (var rec in plas)
			{
				// Example: plu 9 is binary 1001, so bits 0 and 3 are checked.
				uint bit = (uint)Math.Pow(2, rec.Bit);
				rec.Checked = (plu & bit) != 0;
				if (rec.Checked)
				{
					lv.CheckObject(rec);
				}
			}

			lv.SetObjects(plas);
		}

		private void lv_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			double sum = 0.00;

			foreach(Rec rec in lv.CheckedObjects)
			{
				sum += Math.Pow(2, rec.Bit);
			}

			tb.Text = sum.ToString();
		}

		private void btnPcodeSave_Click(object sender, EventArgs e)
		{
			// Text is kept as typed, without parsing.
			PlastUpdate = tb.Text;
			Close();
		}

		private void btnRegLoad_Click(object sender, EventArgs e)
		{
			lv.UncheckAll();
			var reg = Registry.CurrentUser.CreateSubKey(@"software\ndu\alvolix");
			// A missing value defaults to -1, which casts to a mask with all 32 bits set.
			plu = (uint)(int)reg.GetValue("plastupdate", -1);
			tb.Text =plu.ToString();
			setChecked();
		}

		#region Win Forms Automated Code

		/// <summary>
		/// Clean up any resources being used.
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
            this.olvColumn1 = new BrightIdeasSoftware.OLVColumn();
            this.lv = new BrightIdeasSoftware.ObjectListView();
            this.tb = new System.Windows.Forms.TextBox();
            this.gb = new System.Windows.Forms.GroupBox();
            this.btnPcodeSave = new System.Windows.Forms.Button();
            this.btnRegLoad = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.lv)).BeginInit();
            this.gb.SuspendLayout();
            this.SuspendLayout();
            // 
            // olvColumn1
            // 
            this.olvColumn1.AspectName = "Name";
            this.olvColumn1.CheckBoxes = true;
            this.olvColumn1.HeaderCheckBox = true;
            this.olvColumn1.Text = "Subscription";
            this.olvColumn1.Width = 195;
            // 
            // lv
            // 
            this.lv.AllColumns.Add(this.olvColumn1);
            this.lv.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lv.CheckBoxes = true;
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumn1});
            this.lv.Location = new System.Drawing.Point(12, 24);
            this.lv.Name = "lv";
            this.lv.ShowGroups = false;
            this.lv.Size = new System.Drawing.Size(201, 432);
            this.lv.TabIndex = 0;
            this.lv.UseCompatibleStateImageBehavior = false;
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_ItemChecked);
            // 
            // tb
            // 
            this.tb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tb.Location = new System.Drawing.Point(14, 19);
            this.tb.Name = "tb";
            this.tb.Size = new System.Drawing.Size(138, 20);
            this.tb.TabIndex = 1;
            // 
            // gb
            // 
            this.gb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gb.Controls.Add(this.tb);
            this.gb.Location = new System.Drawing.Point(35, 462);
            this.gb.Name = "gb";
            this.gb.Size = new System.Drawing.Size(158, 51);
            this.gb.TabIndex = 2;
            this.gb.TabStop = false;
            this.gb.Text = "pCode";
            // 
            // btnPcodeSave
            // 
            this.btnPcodeSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPcodeSave.Location = new System.Drawing.Point(77, 556);
            this.btnPcodeSave.Name = "btnPcodeSave";
            this.btnPcodeSave.Size = new System.Drawing.Size(75, 23);
            this.btnPcodeSave.TabIndex = 3;
            this.btnPcodeSave.Text = "Save";
            this.btnPcodeSave.UseVisualStyleBackColor = true;
            this.btnPcodeSave.Click += new System.EventHandler(this.btnPcodeSave_Click);
            // 
            // btnRegLoad
            // 
            this.btnRegLoad.Location = new System.Drawing.Point(56, 520);
            this.btnRegLoad.Name = "btnRegLoad";
            this.btnRegLoad.Size = new System.Drawing.Size(116, 23);
            this.btnRegLoad.TabIndex = 4;
            this.btnRegLoad.Text = "Load From Registry";
            this.btnRegLoad.UseVisualStyleBackColor = true;
            this.btnRegLoad.Click += new System.EventHandler(this.btnRegLoad_Click);
            // 
            // FormPlastUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(229, 587);
            this.Controls.Add(this.btnRegLoad);
            this.Controls.Add(this.btnPcodeSave);
            this.Controls.Add(this.gb);
            this.Controls.Add(this.lv);
            this.Name = "FormPcode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "pCode Chooser";
            ((System.ComponentModel.ISupportInitialize)(this.lv)).EndInit();
            this.gb.ResumeLayout(false);
            this.gb.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

	class Rec
	{
		public string Description;
		public byte Bit;
		public bool Checked;

		public Rec(string desc, byte bit)
		{
			Description = desc;
			Bit = bit;
		}

		public string Name
		{
			get { return Description; }
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
