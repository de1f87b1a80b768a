/*
 * Lists storage devices in a popup with an icon for each type and lets the user pick one. Enter on
 * the list stores the device under the cursor in Selection and closes the popup; until then
 * Selection stays null, which is also the case when the popup is closed through Finish.
 */
using System;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Bitmap = System.Drawing.Bitmap;
using ImageList = System.Windows.Forms.ImageList;
using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    public class TpuPopupSelectStorage : TpuPopupBase
    {
        #region Fields

        private StorageDevice m_Selection;
        private System.ComponentModel.IContainer components = null;
        private TpuListView listView;
        private TpuLabel lblText;
        #endregion
        #region Properties

        public StorageDevice Selection
        {
            get { return m_Selection; }
        }
        #endregion

        #region Constructor

        public TpuPopupSelectStorage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }

        public TpuPopupSelectStorage(StorageDevice[] storageDevices, StorageDevice selection)
            : this()
        {

            // The image order fixes the icon indices used below: 0 for PC card, 1 for network
            // drive, 2 for local hard drive. If a bitmap fails to load, the later ones are skipped
            // and the list shows without those icons.
            listView.ImageList = new ImageList();
            listView.ImageList.ImageSize = new Size(32, 32);
            try
            {
                listView.ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Memorystick32.gif"));
                listView.ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "HardDriveNetwork32.gif"));
                listView.ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "HardDrive32.gif"));
            }
            catch { }//no images, don't bother

            // Counts only added items, so it matches the list position; devices of other types are
            // skipped. E.g. PC "A", Network "B", an unlisted type "C" and HardDrive "D" with
            // selection "D" give items A, B, D and cursor 2. If several names match, the last one
            // wins; selection must not be null.
            int cursorPos = 0;
            for (int i = 0; i < storageDevices.Length; i++)
            {
                TpuListViewItem item = null;
                switch (storageDevices[i].Type)
                {
                    case StorageType.PC: //memory stick,PC card
                        item = new TpuListViewItem(storageDevices[i].Name, 0, storageDevices[i]);
                        item.Tag = storageDevices[i];
                        break;
                    case StorageType.Network://network drive
                        item = new TpuListViewItem(storageDevices[i].Name, 1, storageDevices[i]);
                        item.Tag = storageDevices[i];
                        break;
                    case StorageType.HardDrive: //local hard drive
                        item = new TpuListViewItem(storageDevices[i].Name, 2, storageDevices[i]);
                        item.Tag = storageDevices[i];
                        break;
                }

                if (item != null)
                {
                    listView.Items.Add(item);
                    if (storageDevices[i].Name.Equals(selection.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        listView.Cursor = cursorPos;
                    }
                    cursorPos++;
                }
            }
            listView.TpuInvalidate();
        }


        #endregion
        #region Private Methods

        /// <summary>
        /// Closes the popup without setting Selection; any failure is logged.
        /// </summary>
        internal void Finish()
        {
            try
            {
                TpuFinishPopup();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }

        #endregion
        #region EventHandlers
        private void listView_OnEnter()
        {
            try
            {
                // The Tag holds the device set when the item was added, so Selection becomes that
                // device.
                m_Selection = listView.Items[listView.Cursor].Tag as StorageDevice;
                TpuFinishPopup();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }
        #endregion

        #region Component Designer generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpuPopupSelectStorage));
            this.listView = new TpuListView();
            this.lblText = new TpuLabel();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.BackColor = Color.White;
            this.listView.BorderFrame = BorderFrame.None;
            this.listView.DoubleBuffered = true;
            this.listView.Location = new Point(0, 30);
            this.listView.Name = "listView";
            this.listView.ScrollBars = TpuScrollableControlBase.enumScrollBars.None;
            this.listView.Size = new Size(181, 71);
            this.listView.Spacing = 2;
            this.listView.TabIndex = 1;
            this.listView.Transparent = false;
            this.listView.ViewMode = TpuListView.ViewModes.LargeIcons;
            this.listView.OnEnter += new TpuListView.TpuListView_OnEnter(this.listView_OnEnter);
            // 
            // lblText
            // 
            this.lblText.Alignment = System.Drawing.StringAlignment.Near;
            this.lblText.BackColor = Color.White;
            this.lblText.BorderFrame = BorderFrame.None;
            this.lblText.DoubleBuffered = false;
            this.lblText.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblText.Location = new Point(5, 5);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(171, 20);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Select storage device:";
            this.lblText.Transparent = true;
            // 
            // TpuPopupSelectStorage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.listView);
            this.Name = "TpuPopupSelectStorage";
            this.Size = new Size(181, 101);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
