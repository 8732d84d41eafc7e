namespace LineProfiler
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
       private System.ComponentModel.IContainer components;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
          if (disposing && (this.components != null))
          {
              this.components.Dispose();
          }
          base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
            this.pnlLineProfileContainer = new System.Windows.Forms.Panel();
            this.ctrlLineProfile = new LineProfiler.UI.LineProfileControl();
            this.btnDevice = new System.Windows.Forms.Button();
            this.btnProperties = new System.Windows.Forms.Button();
            this.btnLive = new System.Windows.Forms.Button();
            this.pnlColumnProfileContainer = new System.Windows.Forms.Panel();
            this.ctrlColumnProfile = new LineProfiler.UI.ColumnProfileControl();
            this.scrollZoomWindow1 = new LineProfiler.Rendering.ScrollZoomWindow();
            this.panelZoom = new System.Windows.Forms.Panel();
            this.pnlLineProfileContainer.SuspendLayout();
            this.pnlColumnProfileContainer.SuspendLayout();
            this.panelZoom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLineProfileContainer
            // 
            this.pnlLineProfileContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlLineProfileContainer.Controls.Add(this.ctrlLineProfile);
            this.pnlLineProfileContainer.Location = new System.Drawing.Point(128, 480);
            this.pnlLineProfileContainer.Name = "pnlLineProfileContainer";
            this.pnlLineProfileContainer.Size = new System.Drawing.Size(640, 128);
            this.pnlLineProfileContainer.TabIndex = 5;
            // 
            // ctrlLineProfile
            // 
            this.ctrlLineProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlLineProfile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ctrlLineProfile.EnableFadingHistory = false;
            this.ctrlLineProfile.EnableRGBMode = false;
            this.ctrlLineProfile.EnableRunningAverage = false;
            this.ctrlLineProfile.Location = new System.Drawing.Point(0, 0);
            this.ctrlLineProfile.Name = "ctrlLineProfile";
            this.ctrlLineProfile.Size = new System.Drawing.Size(640, 128);
            this.ctrlLineProfile.TabIndex = 3;
            // 
            // btnDevice
            // 
            this.btnDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDevice.Location = new System.Drawing.Point(780, 12);
            this.btnDevice.Name = "btnDevice";
            this.btnDevice.Size = new System.Drawing.Size(84, 23);
            this.btnDevice.TabIndex = 1;
            this.btnDevice.Text = "Device";
            this.btnDevice.UseVisualStyleBackColor = true;
            this.btnDevice.Click += new System.EventHandler(this.btnDevice_Click);
            // 
            // btnProperties
            // 
            this.btnProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnProperties.Location = new System.Drawing.Point(780, 41);
            this.btnProperties.Name = "btnProperties";
            this.btnProperties.Size = new System.Drawing.Size(84, 23);
            this.btnProperties.TabIndex = 6;
            this.btnProperties.Text = "Properties";
            this.btnProperties.UseVisualStyleBackColor = true;
            this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
            // 
            // btnLive
            // 
            this.btnLive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLive.Location = new System.Drawing.Point(780, 70);
            this.btnLive.Name = "btnLive";
            this.btnLive.Size = new System.Drawing.Size(84, 23);
            this.btnLive.TabIndex = 7;
            this.btnLive.Text = "Start Live";
            this.btnLive.UseVisualStyleBackColor = true;
            this.btnLive.Click += new System.EventHandler(this.btnLive_Click);
            // 
            // pnlColumnProfileContainer
            // 
            this.pnlColumnProfileContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlColumnProfileContainer.Controls.Add(this.ctrlColumnProfile);
            this.pnlColumnProfileContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlColumnProfileContainer.Name = "pnlColumnProfileContainer";
            this.pnlColumnProfileContainer.Size = new System.Drawing.Size(128, 480);
            this.pnlColumnProfileContainer.TabIndex = 6;
            // 
            // ctrlColumnProfile
            // 
            this.ctrlColumnProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.ctrlColumnProfile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ctrlColumnProfile.EnableFadingHistory = false;
            this.ctrlColumnProfile.EnableRGBMode = false;
            this.ctrlColumnProfile.EnableRunningAverage = false;
            this.ctrlColumnProfile.Location = new System.Drawing.Point(0, 0);
            this.ctrlColumnProfile.Margin = new System.Windows.Forms.Padding(0);
            this.ctrlColumnProfile.Name = "ctrlColumnProfile";
            this.ctrlColumnProfile.Size = new System.Drawing.Size(128, 480);
            this.ctrlColumnProfile.TabIndex = 0;
            // 
            // scrollZoomWindow1
            // 
            this.scrollZoomWindow1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scrollZoomWindow1.BackColor = System.Drawing.Color.Silver;
            this.scrollZoomWindow1.EnableMouseWheelScrollLeftRight = false;
            this.scrollZoomWindow1.EnableMouseWheelZoom = true;
            this.scrollZoomWindow1.EnableSideAutoScrolling = false;
            this.scrollZoomWindow1.Location = new System.Drawing.Point(0, 0);
            this.scrollZoomWindow1.Name = "scrollZoomWindow1";
            this.scrollZoomWindow1.PrePaintTransform = null;
            this.scrollZoomWindow1.Size = new System.Drawing.Size(640, 480);
            this.scrollZoomWindow1.TabIndex = 2;
            this.scrollZoomWindow1.Text = "scrollZoomWindow1";
            this.scrollZoomWindow1.Zoom = 1F;
            this.scrollZoomWindow1.OverlayUpdate += new System.EventHandler<LineProfiler.Rendering.ScrollZoomWindow.OverlayUpdateEventArgs>(this.scrollZoomWindow1_OverlayUpdate);
            this.scrollZoomWindow1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.scrollZoomWindow1_MouseDown);
            this.scrollZoomWindow1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.scrollZoomWindow1_MouseMove);
            this.scrollZoomWindow1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.scrollZoomWindow1_MouseUp);
            // 
            // panelZoom
            // 
            this.panelZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelZoom.Controls.Add(this.scrollZoomWindow1);
            this.panelZoom.Location = new System.Drawing.Point(128, 0);
            this.panelZoom.Name = "panelZoom";
            this.panelZoom.Size = new System.Drawing.Size(640, 480);
            this.panelZoom.TabIndex = 8;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(876, 608);
            this.Controls.Add(this.panelZoom);
            this.Controls.Add(this.pnlColumnProfileContainer);
            this.Controls.Add(this.btnLive);
            this.Controls.Add(this.btnProperties);
            this.Controls.Add(this.pnlLineProfileContainer);
            this.Controls.Add(this.btnDevice);
            this.Icon = global::LineProfiler.Properties.Resources.TIS;
            this.MinimumSize = new System.Drawing.Size(892, 647);
            this.Name = "Form1";
            this.Text = "Line Profiler";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.pnlLineProfileContainer.ResumeLayout(false);
            this.pnlColumnProfileContainer.ResumeLayout(false);
            this.panelZoom.ResumeLayout(false);
            this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.Panel panelZoom;
      private LineProfiler.Rendering.ScrollZoomWindow scrollZoomWindow1;
      private System.Windows.Forms.Button btnDevice;
      private UI.LineProfileControl ctrlLineProfile;
      private System.Windows.Forms.Panel pnlLineProfileContainer;
      private System.Windows.Forms.Button btnProperties;
      private System.Windows.Forms.Button btnLive;
      private System.Windows.Forms.Panel pnlColumnProfileContainer;
      private LineProfiler.UI.ColumnProfileControl ctrlColumnProfile;
    }
}
