/*
 * Shows a fixed, centred notice that this demonstration version is not for resale, with a Fermer
 * button that closes it. It takes no constructor arguments, and its texts are fixed apart from the
 * product name appended on Load. Load also converts the owner's icon into a bitmap for the title
 * panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALRITRA.Compagnons.Partagees
{
	public class VersionVenteInterdite : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlTitre;
		private System.Windows.Forms.PictureBox picIcone;
		private System.Windows.Forms.PictureBox picLesCompagnons;
		internal System.Windows.Forms.Button btnFermer;
		private System.Windows.Forms.Label lblAvertissement1;
		private System.Windows.Forms.LinkLabel lblAvertissement3;
		private System.Windows.Forms.Label lblAvertissement2;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VersionVenteInterdite()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
		}

		/// <summary>
		/// Nettoyer les ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionVenteInterdite));
			this.pnlTitre = new System.Windows.Forms.Panel();
			this.picIcone = new System.Windows.Forms.PictureBox();
			this.picLesCompagnons = new System.Windows.Forms.PictureBox();
			this.btnFermer = new System.Windows.Forms.Button();
			this.lblAvertissement1 = new System.Windows.Forms.Label();
			this.lblAvertissement3 = new System.Windows.Forms.LinkLabel();
			this.lblAvertissement2 = new System.Windows.Forms.Label();
			this.pnlTitre.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picLesCompagnons)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlTitre
			// 
			this.pnlTitre.BackColor = System.Drawing.Color.White;
			this.pnlTitre.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlTitre.Controls.Add(this.picIcone);
			this.pnlTitre.Controls.Add(this.picLesCompagnons);
			this.pnlTitre.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTitre.Location = new System.Drawing.Point(0, 0);
			this.pnlTitre.Name = "pnlTitre";
			this.pnlTitre.Size = new System.Drawing.Size(318, 80);
			this.pnlTitre.TabIndex = 0;
			// 
			// picIcone
			// 
			this.picIcone.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.picIcone.Location = new System.Drawing.Point(274, 8);
			this.picIcone.Name = "picIcone";
			this.picIcone.Size = new System.Drawing.Size(32, 32);
			this.picIcone.TabIndex = 6;
			this.picIcone.TabStop = false;
			// 
			// picLesCompagnons
			// 
			this.picLesCompagnons.Image = ((System.Drawing.Image)(resources.GetObject("picLesCompagnons.Image")));
			this.picLesCompagnons.Location = new System.Drawing.Point(0, 0);
			this.picLesCompagnons.Name = "picLesCompagnons";
			this.picLesCompagnons.Size = new System.Drawing.Size(267, 80);
			this.picLesCompagnons.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLesCompagnons.TabIndex = 0;
			this.picLesCompagnons.TabStop = false;
			// 
			// btnFermer
			// 
			this.btnFermer.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnFermer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnFermer.Image = ((System.Drawing.Image)(resources.GetObject("btnFermer.Image")));
			this.btnFermer.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.btnFermer.Location = new System.Drawing.Point(123, 218);
			this.btnFermer.Name = "btnFermer";
			this.btnFermer.Size = new System.Drawing.Size(72, 24);
			this.btnFermer.TabIndex = 4;
			this.btnFermer.Text = "&Fermer";
			this.btnFermer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnFermer.Click += new System.EventHandler(this.btnFermer_Click);
			// 
			// lblAvertissement1
			// 
			this.lblAvertissement1.Location = new System.Drawing.Point(3, 84);
			this.lblAvertissement1.Name = "lblAvertissement1";
			this.lblAvertissement1.Size = new System.Drawing.Size(312, 40);
			this.lblAvertissement1.TabIndex = 1;
			this.lblAvertissement1.Text = "Vous utilisez une VERSION DE DEMONSTRATION interdite à la revente du ";
			// 
			// lblAvertissement3
			// 
			this.lblAvertissement3.LinkArea = new System.Windows.Forms.LinkArea(115, 26);
			this.lblAvertissement3.Location = new System.Drawing.Point(3, 172);
			this.lblAvertissement3.Name = "lblAvertissement3";
			this.lblAvertissement3.Size = new System.Drawing.Size(312, 44);
			this.lblAvertissement3.TabIndex = 3;
			this.lblAvertissement3.TabStop = true;
			this.lblAvertissement3.Text = "Pour acquérir un ou plusieurs produits CoMPAGNoNS d\'Calritra adressez-vous à votre " +
				"distributeur ou visitez le site www.logiciels-demo.example";
			this.lblAvertissement3.UseCompatibleTextRendering = true;
			this.lblAvertissement3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblAvertissement3_LinkClicked);
			// 
			// lblAvertissement2
			// 
			this.lblAvertissement2.Location = new System.Drawing.Point(4, 128);
			this.lblAvertissement2.Name = "lblAvertissement2";
			this.lblAvertissement2.Size = new System.Drawing.Size(312, 40);
			this.lblAvertissement2.TabIndex = 2;
			this.lblAvertissement2.Text = "Cette version de démonstration est réservée à l\'usage exclusif de distributeurs " +
				"dans le cadre de démonstration des produits CoMPAGNoNS d\'Calritra.";
			// 
			// VersionVenteInterdite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(318, 250);
			this.ControlBox = false;
			this.Controls.Add(this.lblAvertissement2);
			this.Controls.Add(this.lblAvertissement3);
			this.Controls.Add(this.lblAvertissement1);
			this.Controls.Add(this.btnFermer);
			this.Controls.Add(this.pnlTitre);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "VersionVenteInterdite";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.VersionVenteInterdite_Load);
			this.pnlTitre.ResumeLayout(false);
			this.pnlTitre.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picLesCompagnons)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void VersionVenteInterdite_Load(object sender, System.EventArgs e)
		{
			// The form must be shown with an owner, because its icon is read here.
			picIcone.Image = Bitmap.FromHicon(Owner.Icon.Handle);
			lblAvertissement1.Text += Application.ProductName;
		}

		private void btnFermer_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void lblAvertissement3_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// LinkArea (115, 26) marks the clickable span at the end of the label text. The
			// address opened here is the one shown in that span.
			System.Diagnostics.Process.Start("www.logiciels-demo.example");
		}
	}
}
