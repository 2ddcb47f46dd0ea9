/*
 * Holds shared state for the navigation tree screens: a tooltip, panel width, selected id, current
 * watchlist, item lists, button colors and a stopwatch. The constructor refreshes the API's
 * last-update value and touches the database-open flag before any of this state is used. The
 * nested tree view draws its own node text so it can control selection colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using BrightIdeasSoftware;
using EllaRel.DataAccess;
using static EllaRel.DataAccess.Navtree;

namespace EllaRel.DataAccess
{
    internal class GlobalsForNavtreeStuff
    {
        public ToolTip TT;
        public int FilterPanelWidth;
        public int NavIdSelected;
        public Watchlist WatchList;
        public int NduFlavor=1;
        public List<assetIdLvItem> waiList = new List<assetIdLvItem>();
        public List<Api.RecWatchlist> wlList=new List<Api.RecWatchlist>();
        public Color BtnForeColor = Color.FromArgb(1, 119, 212);
        public Color CheckBackColorMouseOver = Color.DodgerBlue;
        public Color BtnBackColor = Color.White;
        public Stopwatch MyStopwatch = new Stopwatch();

        public GlobalsForNavtreeStuff()
        {
            // Runs before reading Api.DatabasesOpenedOK, so the last-update value is current when
            // that getter is evaluated.
            APIHelper.RefreshPlastupdate();
            // The value is discarded; only the getter's evaluation matters here.
            _ = Api.DatabasesOpenedOK;
        }

        private void api_OnError(string message)
        {
            Console.WriteLine(message);
        }

        public class NgTreeView : TreeView
        {
            GlobalsForNavtreeStuff g;
            public NgTreeView() : base()
            {
                // OwnerDrawText hands only the text area to OnDrawNode, while the system still
                // draws lines, glyphs and check boxes.
                DrawMode = TreeViewDrawMode.OwnerDrawText;

            }

            protected override void OnDrawNode(DrawTreeNodeEventArgs e)
            {
                Font nodeFont = e.Node.NodeFont;
                // A node with no font or color of its own falls back to the tree's settings.
                if (nodeFont == null) nodeFont = e.Node.TreeView.Font;
                Color foreColor = e.Node.ForeColor;
                if (foreColor == Color.Empty) foreColor = e.Node.TreeView.ForeColor;

                // NoPrefix makes '&' in a node name print literally instead of becoming an
                // underlined mnemonic.
                TextFormatFlags flags = TextFormatFlags.NoPrefix;

                Rectangle r = e.Bounds;
                // The selected node gets a highlight fill, a focus rectangle and text in
                // g.BtnForeColor when g is set, otherwise in the system highlight-text color.
                if (e.Node == e.Node.TreeView.SelectedNode)
                {
                    foreColor = g != null ? g.BtnForeColor : SystemColors.HighlightText;

                    e.Graphics.FillRectangle(SystemBrushes.Highlight, r);

                    ControlPaint.DrawFocusRectangle(e.Graphics, r, foreColor, SystemColors.Highlight);

                    TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, r, foreColor, flags);
                }
                else
                {
                    // Unselected nodes repaint the window background first, so highlight from an
                    // earlier selection does not stay behind the text.
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, e.Bounds, foreColor, flags);
                }
            }


        }//NgTreeView
    }//GlobalsForNavtreeStuff
}//Namespace
