/*
 * Shows a remote client's request for write access (application, user, location) and lets the
 * operator grant or deny it on the controller. The popup must be built with the two-argument
 * constructor, because both button handlers use the stored controller and request. Granting
 * releases the RAPID and configuration mastership before calling GrantRequest. Either button then
 * closes the popup.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.Log2;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.IO.FileServices;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU.Controls;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
  public class TpuPopupRemoteRequest : TpuPopupBase
  {
    private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller m_Controller;
    private RemoteRequest m_Request;


    public TpuPopupRemoteRequest() : base()
    {
      InitializeComponent();
      // Set the navigation.
      btnGrant.TpuNavigateRight = btnDeny.TabIndex;
      btnDeny.TpuNavigateLeft = btnGrant.TabIndex;
    }

    public TpuPopupRemoteRequest(DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller controller, RemoteRequest request) : this()
    {
      ResourceManager.Instance.LoadResources( this );

      m_Controller = controller;
      m_Request = request;

      // The request's values go into the right-hand labels. The User value appears beside the
      // "Alias:" title.
      lblApplication.Text = request.Application;
      lblUser.Text = request.User;
      lblLocation.Text = request.Location;
    }

    private void btnGrant_OnEnter(TpuButton sender, TpuKeyEventArgs value)
    {
      // Both masterships are released before the grant is sent. The order is release RAPID,
      // release configuration, grant, then close.
      m_Controller.Rapid.ReleaseMaster();
      m_Controller.Configuration.ReleaseMaster();
      m_Controller.GrantRequest(m_Request);
      TpuFinishPopup(); 
    }

    private void btnDeny_OnEnter(TpuButton sender, TpuKeyEventArgs value)
    {
      m_Controller.DenyRequest(m_Request);
      TpuFinishPopup();
    }

    /// <summary>
    /// Closes the popup without a decision, so neither GrantRequest nor DenyRequest is called.
    /// </summary>
    internal void Finish()
    {
      TpuFinishPopup();
    }

    #region Dispose

    protected override void Dispose( bool disposing )
    {
      // Only the designer's component container is disposed here. Everything else is left to the
      // base class.
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    #region Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpuPopupRemoteRequest));
      this.pbImage = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
      this.lblText = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.btnDeny = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton();
      this.btnGrant = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton();
      this.lblTitleLocation = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.lblTitleAlias = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.lblTitleApplication = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.lblLocation = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.lblUser = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.lblApplication = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
      this.SuspendLayout();
      // 
      // pbImage
      // 
      this.pbImage.BackColor = System.Drawing.Color.White;
      this.pbImage.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.pbImage.DoubleBuffered = false;
      this.pbImage.Font = new System.Drawing.Font("Tahoma", 10F);
      this.pbImage.Image = ((System.Drawing.Image)(resources.GetObject("pbImage.Image")));
      this.pbImage.Location = new System.Drawing.Point(4, 4);
      this.pbImage.Name = "pbImage";
      this.pbImage.Scale = true;
      this.pbImage.Size = new System.Drawing.Size(32, 32);
      this.pbImage.TabIndex = 0;
      this.pbImage.Transparent = false;
      // 
      // lblText
      // 
      this.lblText.Alignment = System.Drawing.StringAlignment.Near;
      this.lblText.BackColor = System.Drawing.Color.White;
      this.lblText.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblText.DoubleBuffered = false;
      this.lblText.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblText.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblText.Location = new System.Drawing.Point(4, 61);
      this.lblText.Name = "lblText";
      this.lblText.Size = new System.Drawing.Size(263, 56);
      this.lblText.TabIndex = 2;
      this.lblText.Text = "The user requests write access to this controller. Press \'Grant\' to allow this or " +
          "\'Deny\' to disallow.";
      this.lblText.Transparent = true;
      // 
      // btnDeny
      // 
      this.btnDeny.Alignment = System.Drawing.StringAlignment.Center;
      this.btnDeny.BackColor = System.Drawing.Color.White;
      this.btnDeny.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.btnDeny.DoubleBuffered = true;
      this.btnDeny.Font = new System.Drawing.Font("Tahoma", 10F);
      this.btnDeny.LineAlignment = System.Drawing.StringAlignment.Center;
      this.btnDeny.Location = new System.Drawing.Point(203, 123);
      this.btnDeny.Name = "btnDeny";
      this.btnDeny.Size = new System.Drawing.Size(64, 24);
      this.btnDeny.TabIndex = 4;
      this.btnDeny.Text = "Deny";
      this.btnDeny.Transparent = false;
      this.btnDeny.OnEnter += new DRAVEVIO.Robotics.Paint.TPU.EventHandler<TpuButton, TpuKeyEventArgs>(this.btnDeny_OnEnter);
      // 
      // btnGrant
      // 
      this.btnGrant.Alignment = System.Drawing.StringAlignment.Center;
      this.btnGrant.BackColor = System.Drawing.Color.White;
      this.btnGrant.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.btnGrant.DoubleBuffered = true;
      this.btnGrant.Font = new System.Drawing.Font("Tahoma", 10F);
      this.btnGrant.LineAlignment = System.Drawing.StringAlignment.Center;
      this.btnGrant.Location = new System.Drawing.Point(133, 123);
      this.btnGrant.Name = "btnGrant";
      this.btnGrant.Size = new System.Drawing.Size(64, 24);
      this.btnGrant.TabIndex = 3;
      this.btnGrant.Text = "Grant";
      this.btnGrant.Transparent = false;
      this.btnGrant.OnEnter += new DRAVEVIO.Robotics.Paint.TPU.EventHandler<TpuButton, TpuKeyEventArgs>(this.btnGrant_OnEnter);
      // 
      // lblTitleLocation
      // 
      this.lblTitleLocation.Alignment = System.Drawing.StringAlignment.Near;
      this.lblTitleLocation.BackColor = System.Drawing.Color.White;
      this.lblTitleLocation.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblTitleLocation.DoubleBuffered = false;
      this.lblTitleLocation.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblTitleLocation.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblTitleLocation.Location = new System.Drawing.Point(43, 41);
      this.lblTitleLocation.Name = "lblTitleLocation";
      this.lblTitleLocation.Size = new System.Drawing.Size(70, 18);
      this.lblTitleLocation.TabIndex = 19;
      this.lblTitleLocation.Text = "Location:";
      this.lblTitleLocation.Transparent = true;
      // 
      // lblTitleAlias
      // 
      this.lblTitleAlias.Alignment = System.Drawing.StringAlignment.Near;
      this.lblTitleAlias.BackColor = System.Drawing.Color.White;
      this.lblTitleAlias.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblTitleAlias.DoubleBuffered = false;
      this.lblTitleAlias.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblTitleAlias.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblTitleAlias.Location = new System.Drawing.Point(43, 22);
      this.lblTitleAlias.Name = "lblTitleAlias";
      this.lblTitleAlias.Size = new System.Drawing.Size(70, 18);
      this.lblTitleAlias.TabIndex = 20;
      this.lblTitleAlias.Text = "Alias:";
      this.lblTitleAlias.Transparent = true;
      // 
      // lblTitleApplication
      // 
      this.lblTitleApplication.Alignment = System.Drawing.StringAlignment.Near;
      this.lblTitleApplication.BackColor = System.Drawing.Color.White;
      this.lblTitleApplication.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblTitleApplication.DoubleBuffered = false;
      this.lblTitleApplication.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblTitleApplication.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblTitleApplication.Location = new System.Drawing.Point(43, 3);
      this.lblTitleApplication.Name = "lblTitleApplication";
      this.lblTitleApplication.Size = new System.Drawing.Size(70, 18);
      this.lblTitleApplication.TabIndex = 21;
      this.lblTitleApplication.Text = "Application:";
      this.lblTitleApplication.Transparent = true;
      // 
      // lblLocation
      // 
      this.lblLocation.Alignment = System.Drawing.StringAlignment.Near;
      this.lblLocation.BackColor = System.Drawing.Color.White;
      this.lblLocation.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblLocation.DoubleBuffered = false;
      this.lblLocation.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblLocation.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblLocation.Location = new System.Drawing.Point(114, 41);
      this.lblLocation.Name = "lblLocation";
      this.lblLocation.Size = new System.Drawing.Size(153, 18);
      this.lblLocation.TabIndex = 18;
      this.lblLocation.Transparent = true;
      // 
      // lblUser
      // 
      this.lblUser.Alignment = System.Drawing.StringAlignment.Near;
      this.lblUser.BackColor = System.Drawing.Color.White;
      this.lblUser.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblUser.DoubleBuffered = false;
      this.lblUser.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblUser.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblUser.Location = new System.Drawing.Point(114, 22);
      this.lblUser.Name = "lblUser";
      this.lblUser.Size = new System.Drawing.Size(153, 18);
      this.lblUser.TabIndex = 17;
      this.lblUser.Transparent = true;
      // 
      // lblApplication
      // 
      this.lblApplication.Alignment = System.Drawing.StringAlignment.Near;
      this.lblApplication.BackColor = System.Drawing.Color.White;
      this.lblApplication.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
      this.lblApplication.DoubleBuffered = false;
      this.lblApplication.Font = new System.Drawing.Font("Tahoma", 10F);
      this.lblApplication.LineAlignment = System.Drawing.StringAlignment.Near;
      this.lblApplication.Location = new System.Drawing.Point(114, 3);
      this.lblApplication.Name = "lblApplication";
      this.lblApplication.Size = new System.Drawing.Size(153, 18);
      this.lblApplication.TabIndex = 16;
      this.lblApplication.Transparent = true;
      // 
      // TpuPopupRemoteRequest
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.lblTitleLocation);
      this.Controls.Add(this.lblTitleAlias);
      this.Controls.Add(this.lblTitleApplication);
      this.Controls.Add(this.lblLocation);
      this.Controls.Add(this.lblUser);
      this.Controls.Add(this.lblApplication);
      this.Controls.Add(this.btnGrant);
      this.Controls.Add(this.btnDeny);
      this.Controls.Add(this.lblText);
      this.Controls.Add(this.pbImage);
      this.Name = "TpuPopupRemoteRequest";
      this.Size = new System.Drawing.Size(270, 150);
      this.ResumeLayout(false);
    }

    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox pbImage;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblText;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton btnDeny;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuButton btnGrant;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblTitleLocation;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblTitleAlias;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblTitleApplication;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblLocation;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblUser;
    private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblApplication;

    #endregion

  }
}
