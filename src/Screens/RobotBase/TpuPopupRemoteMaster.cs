/*
 * Shows a remote request's application, user and location, and lets the operator deny it. Both
 * Revoke and deactivation request mastership of Rapid and Configuration, then call DenyRequest
 * with the stored request. Use the two-argument constructor, because both handlers read
 * m_Controller and m_Request.
 */
using System;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Resources;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
	/// <summary>
	/// Shows which remote user has write access to the robot controller and lets the operator revoke it.
	/// </summary>
	public class TpuPopupRemoteMaster : TpuPopupBase
	{
		private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller m_Controller;
		private RemoteRequest m_Request;
		private System.ComponentModel.IContainer components;
		private TpuPictureBox pbImage;
		private TpuButton btnRevoke;
		private TpuLabel lblText;
		private TpuLabel lblTitleLocation;
		private TpuLabel lblTitleAlias;
		private TpuLabel lblTitleApplication;
		private TpuLabel lblLocation;
		private TpuLabel lblUser;
		private TpuLabel lblApplication;

		#region Constructors

		/// <summary>
		/// Base constructor.
		/// </summary>
		public TpuPopupRemoteMaster() : base() 
		{
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
		}

		/// <summary>
		/// The request must be non-null, since its three properties are read directly into the
		/// value labels.
		/// </summary>
		public TpuPopupRemoteMaster(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller, RemoteRequest request) : this()
		{
			m_Controller = controller;
			m_Request = request;

			lblApplication.Text = request.Application;
			lblUser.Text = request.User;
			lblLocation.Text = request.Location;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Lets code in the same assembly close the popup through TpuFinishPopup, whereas Revoke
		/// closes it through TpuFinishWindow.
		/// </summary>
		internal void Finish() {
			this.TpuFinishPopup();
		}

		#endregion
		#region Event handlers

		private void btnRevoke_OnEnter(TpuButton sender, TpuKeyEventArgs value)
		{
			m_Controller.Rapid.RequestMaster();
			m_Controller.Configuration.RequestMaster();
			// The popup closes only when DenyRequest returns exactly 0x00048000. Any other result
			// leaves it open.
			if (m_Controller.DenyRequest(m_Request) == 0x00048000)
			{
                this.TpuFinishWindow();
			}
		}

		/// <summary>
		/// Repeats the Revoke sequence without checking the result, then hands over to the base
		/// deactivation.
		/// </summary>
		protected override void TpuDeactivate()
		{
			m_Controller.Rapid.RequestMaster();
			m_Controller.Configuration.RequestMaster();
			m_Controller.DenyRequest(m_Request);

			base.TpuDeactivate ();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpuPopupRemoteMaster));
			this.pbImage = new TpuPictureBox();
			this.btnRevoke = new TpuButton();
			this.lblText = new TpuLabel();
			this.lblTitleLocation = new TpuLabel();
			this.lblTitleAlias = new TpuLabel();
			this.lblTitleApplication = new TpuLabel();
			this.lblLocation = new TpuLabel();
			this.lblUser = new TpuLabel();
			this.lblApplication = new TpuLabel();
			this.SuspendLayout();
			// 
			// pbImage
			// 
			this.pbImage.BackColor = System.Drawing.Color.White;
			this.pbImage.BorderFrame = BorderFrame.None;
			this.pbImage.DoubleBuffered = false;
			this.pbImage.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.pbImage.Image = ((System.Drawing.Image)(resources.GetObject("pbImage.Image")));
			this.pbImage.Location = new System.Drawing.Point(3, 3);
			this.pbImage.Name = "pbImage";
			this.pbImage.Scale = true;
			this.pbImage.Size = new System.Drawing.Size(32, 32);
			this.pbImage.TabIndex = 0;
			this.pbImage.Transparent = false;
			// 
			// btnRevoke
			// 
			this.btnRevoke.Alignment = System.Drawing.StringAlignment.Center;
			this.btnRevoke.BackColor = System.Drawing.Color.White;
			this.btnRevoke.BorderFrame = BorderFrame.None;
			this.btnRevoke.DoubleBuffered = true;
			this.btnRevoke.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.btnRevoke.LineAlignment = System.Drawing.StringAlignment.Center;
			this.btnRevoke.Location = new System.Drawing.Point(203, 123);
			this.btnRevoke.Name = "btnRevoke";
			this.btnRevoke.Size = new System.Drawing.Size(64, 24);
			this.btnRevoke.TabIndex = 1;
			this.btnRevoke.Text = "Revoke";
			this.btnRevoke.Transparent = false;
			this.btnRevoke.OnEnter += new EventHandler<TpuButton, TpuKeyEventArgs>(this.btnRevoke_OnEnter);
			// 
			// lblText
			// 
			this.lblText.Alignment = System.Drawing.StringAlignment.Near;
			this.lblText.BackColor = System.Drawing.Color.White;
			this.lblText.BorderFrame = BorderFrame.None;
			this.lblText.DoubleBuffered = false;
			this.lblText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblText.Location = new System.Drawing.Point(2, 61);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(263, 56);
			this.lblText.TabIndex = 9;
			this.lblText.Text = "The user has write access to this controller. Press \'Revoke\' to take back write acc"+
				"ess.";
			this.lblText.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblText.Transparent = true;
			// 
			// lblTitleLocation
			// 
			this.lblTitleLocation.Alignment = System.Drawing.StringAlignment.Near;
			this.lblTitleLocation.BackColor = System.Drawing.Color.White;
			this.lblTitleLocation.BorderFrame = BorderFrame.None;
			this.lblTitleLocation.DoubleBuffered = false;
			this.lblTitleLocation.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblTitleLocation.Location = new System.Drawing.Point(41, 41);
			this.lblTitleLocation.Name = "lblTitleLocation";
			this.lblTitleLocation.Size = new System.Drawing.Size(70, 18);
			this.lblTitleLocation.TabIndex = 13;
			this.lblTitleLocation.Text = "Location:";
			this.lblTitleLocation.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblTitleLocation.Transparent = true;
			// 
			// lblTitleAlias
			// 
			this.lblTitleAlias.Alignment = System.Drawing.StringAlignment.Near;
			this.lblTitleAlias.BackColor = System.Drawing.Color.White;
			this.lblTitleAlias.BorderFrame = BorderFrame.None;
			this.lblTitleAlias.DoubleBuffered = false;
			this.lblTitleAlias.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblTitleAlias.Location = new System.Drawing.Point(41, 22);
			this.lblTitleAlias.Name = "lblTitleAlias";
			this.lblTitleAlias.Size = new System.Drawing.Size(70, 18);
			this.lblTitleAlias.TabIndex = 14;
			this.lblTitleAlias.Text = "Alias:";
			this.lblTitleAlias.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblTitleAlias.Transparent = true;
			// 
			// lblTitleApplication
			// 
			this.lblTitleApplication.Alignment = System.Drawing.StringAlignment.Near;
			this.lblTitleApplication.BackColor = System.Drawing.Color.White;
			this.lblTitleApplication.BorderFrame = BorderFrame.None;
			this.lblTitleApplication.DoubleBuffered = false;
			this.lblTitleApplication.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblTitleApplication.Location = new System.Drawing.Point(41, 3);
			this.lblTitleApplication.Name = "lblTitleApplication";
			this.lblTitleApplication.Size = new System.Drawing.Size(70, 18);
			this.lblTitleApplication.TabIndex = 15;
			this.lblTitleApplication.Text = "Application:";
			this.lblTitleApplication.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblTitleApplication.Transparent = true;
			// 
			// lblLocation
			// 
			this.lblLocation.Alignment = System.Drawing.StringAlignment.Near;
			this.lblLocation.BackColor = System.Drawing.Color.White;
			this.lblLocation.BorderFrame = BorderFrame.None;
			this.lblLocation.DoubleBuffered = false;
			this.lblLocation.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblLocation.Location = new System.Drawing.Point(112, 41);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(153, 18);
			this.lblLocation.TabIndex = 12;
			this.lblLocation.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblLocation.Transparent = true;
			// 
			// lblUser
			// 
			this.lblUser.Alignment = System.Drawing.StringAlignment.Near;
			this.lblUser.BackColor = System.Drawing.Color.White;
			this.lblUser.BorderFrame = BorderFrame.None;
			this.lblUser.DoubleBuffered = false;
			this.lblUser.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblUser.Location = new System.Drawing.Point(112, 22);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(153, 18);
			this.lblUser.TabIndex = 11;
			this.lblUser.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblUser.Transparent = true;
			// 
			// lblApplication
			// 
			this.lblApplication.Alignment = System.Drawing.StringAlignment.Near;
			this.lblApplication.BackColor = System.Drawing.Color.White;
			this.lblApplication.BorderFrame = BorderFrame.None;
			this.lblApplication.DoubleBuffered = false;
			this.lblApplication.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblApplication.Location = new System.Drawing.Point(112, 3);
			this.lblApplication.Name = "lblApplication";
			this.lblApplication.Size = new System.Drawing.Size(153, 18);
			this.lblApplication.TabIndex = 10;
			this.lblApplication.LineAlignment = System.Drawing.StringAlignment.Near;
			this.lblApplication.Transparent = true;
			// 
			// TpuPopupRemoteMaster
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblTitleLocation);
			this.Controls.Add(this.lblTitleAlias);
			this.Controls.Add(this.lblTitleApplication);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.lblApplication);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.btnRevoke);
			this.Controls.Add(this.pbImage);
			this.Name = "TpuPopupRemoteMaster";
			this.Size = new System.Drawing.Size(270, 150);
			this.ResumeLayout(false);

		}
	}
}
