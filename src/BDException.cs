/*
 * Shows an exception in a fixed tool window. The constructor fills a short message and a detailed
 * text, then shrinks the form so the details start hidden. The information link grows the form
 * back by the hidden frame's height and reveals the details. The copy link puts the detailed text
 * on the clipboard, and the close link closes the form.
 */
namespace CALRITRA.Compagnons.Partagees
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Description résumée de BDException.
	/// </summary>
	internal class BDException : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox picLogo;
		private System.Windows.Forms.Label lblErreur;
		private System.Windows.Forms.LinkLabel llblInformations;
		private System.Windows.Forms.Label lblActions;
		private System.Windows.Forms.LinkLabel llblCopier;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.TextBox txtCadreInformations;
		private System.Windows.Forms.TextBox txtInformations;
		private System.Windows.Forms.LinkLabel llblFermer;
		private System.Windows.Forms.TextBox txtCadreActions;


		private Exception exception = null;


		/// <summary>
		/// Libérer toutes ressources utilisées.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


        #region Code généré par le Concepteur Windows Form

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BDException));
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lblErreur = new System.Windows.Forms.Label();
			this.llblInformations = new System.Windows.Forms.LinkLabel();
			this.lblActions = new System.Windows.Forms.Label();
			this.llblCopier = new System.Windows.Forms.LinkLabel();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.txtCadreInformations = new System.Windows.Forms.TextBox();
			this.txtInformations = new System.Windows.Forms.TextBox();
			this.llblFermer = new System.Windows.Forms.LinkLabel();
			this.txtCadreActions = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(12, 9);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(32, 32);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// lblErreur
			// 
			this.lblErreur.AutoSize = true;
			this.lblErreur.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblErreur.Location = new System.Drawing.Point(50, 19);
			this.lblErreur.MaximumSize = new System.Drawing.Size(331, 0);
			this.lblErreur.Name = "lblErreur";
			this.lblErreur.Size = new System.Drawing.Size(49, 13);
			this.lblErreur.TabIndex = 0;
			this.lblErreur.Text = "Erreur !";
			// 
			// llblInformations
			// 
			this.llblInformations.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.llblInformations.AutoSize = true;
			this.llblInformations.BackColor = System.Drawing.SystemColors.Window;
			this.llblInformations.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llblInformations.LinkColor = System.Drawing.SystemColors.HotTrack;
			this.llblInformations.Location = new System.Drawing.Point(12, 271);
			this.llblInformations.Name = "llblInformations";
			this.llblInformations.Size = new System.Drawing.Size(133, 13);
			this.llblInformations.TabIndex = 8;
			this.llblInformations.TabStop = true;
			this.llblInformations.Text = "Afficher plus informations...";
			this.llblInformations.Click += new System.EventHandler(this.llblInformations_Click);
			// 
			// lblActions
			// 
			this.lblActions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblActions.AutoSize = true;
			this.lblActions.BackColor = System.Drawing.SystemColors.Window;
			this.lblActions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActions.Location = new System.Drawing.Point(12, 246);
			this.lblActions.Name = "lblActions";
			this.lblActions.Size = new System.Drawing.Size(57, 13);
			this.lblActions.TabIndex = 9;
			this.lblActions.Text = "Actions :";
			// 
			// llblCopier
			// 
			this.llblCopier.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.llblCopier.AutoSize = true;
			this.llblCopier.BackColor = System.Drawing.SystemColors.Window;
			this.llblCopier.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llblCopier.LinkColor = System.Drawing.SystemColors.HotTrack;
			this.llblCopier.Location = new System.Drawing.Point(12, 297);
			this.llblCopier.Name = "llblCopier";
			this.llblCopier.Size = new System.Drawing.Size(238, 13);
			this.llblCopier.TabIndex = 10;
			this.llblCopier.TabStop = true;
			this.llblCopier.Text = "Copier le détails de l\'erreur dans le presse papiers";
			this.llblCopier.Click += new System.EventHandler(this.llblCopier_Click);
			// 
			// txtMessage
			// 
			this.txtMessage.Location = new System.Drawing.Point(12, 50);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMessage.Size = new System.Drawing.Size(367, 60);
			this.txtMessage.TabIndex = 11;
			// 
			// txtCadreInformations
			// 
			this.txtCadreInformations.Location = new System.Drawing.Point(-1, 122);
			this.txtCadreInformations.Margin = new System.Windows.Forms.Padding(0);
			this.txtCadreInformations.Multiline = true;
			this.txtCadreInformations.Name = "txtCadreInformations";
			this.txtCadreInformations.ReadOnly = true;
			this.txtCadreInformations.Size = new System.Drawing.Size(393, 117);
			this.txtCadreInformations.TabIndex = 14;
			this.txtCadreInformations.Visible = false;
			// 
			// txtInformations
			// 
			this.txtInformations.BackColor = System.Drawing.SystemColors.Window;
			this.txtInformations.Location = new System.Drawing.Point(12, 135);
			this.txtInformations.Multiline = true;
			this.txtInformations.Name = "txtInformations";
			this.txtInformations.ReadOnly = true;
			this.txtInformations.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtInformations.Size = new System.Drawing.Size(367, 90);
			this.txtInformations.TabIndex = 15;
			this.txtInformations.Visible = false;
			this.txtInformations.WordWrap = false;
			// 
			// llblFermer
			// 
			this.llblFermer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.llblFermer.AutoSize = true;
			this.llblFermer.BackColor = System.Drawing.SystemColors.Window;
			this.llblFermer.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llblFermer.LinkColor = System.Drawing.SystemColors.HotTrack;
			this.llblFermer.Location = new System.Drawing.Point(12, 322);
			this.llblFermer.Name = "llblFermer";
			this.llblFermer.Size = new System.Drawing.Size(39, 13);
			this.llblFermer.TabIndex = 16;
			this.llblFermer.TabStop = true;
			this.llblFermer.Text = "Fermer";
			this.llblFermer.Click += new System.EventHandler(this.btnFermer_Click);
			// 
			// txtCadreActions
			// 
			this.txtCadreActions.BackColor = System.Drawing.SystemColors.Window;
			this.txtCadreActions.Location = new System.Drawing.Point(-1, 122);
			this.txtCadreActions.Margin = new System.Windows.Forms.Padding(0);
			this.txtCadreActions.Multiline = true;
			this.txtCadreActions.Name = "txtCadreActions";
			this.txtCadreActions.ReadOnly = true;
			this.txtCadreActions.Size = new System.Drawing.Size(393, 224);
			this.txtCadreActions.TabIndex = 17;
			// 
			// BDException
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(391, 344);
			this.Controls.Add(this.picLogo);
			this.Controls.Add(this.txtInformations);
			this.Controls.Add(this.llblInformations);
			this.Controls.Add(this.llblFermer);
			this.Controls.Add(this.llblCopier);
			this.Controls.Add(this.lblActions);
			this.Controls.Add(this.txtCadreInformations);
			this.Controls.Add(this.txtCadreActions);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.lblErreur);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "BDException";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "...";
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion


		/// <summary>
		/// The exception must not be null, since its members are read at once. The short message,
		/// source and type use only one level of InnerException, while the message list walks the
		/// whole chain.
		/// </summary>
		public BDException(System.Exception exception)
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();

			this.exception = exception;
			this.Text = Application.ProductName;

			this.txtMessage.Text = exception.InnerException == null ? exception.Message : exception.InnerException.Message;
			this.txtInformations.Text = "Source : " + (exception.InnerException == null ? exception.Source : exception.InnerException.Source) + Environment.NewLine
				+ "Exception : " + (exception.InnerException == null ? exception.GetType().ToString() : exception.InnerException.GetType().ToString()) + Environment.NewLine
				+ "Message : ";

			// Builds the messages with the deepest exception first. For an outer A wrapping B
			// wrapping C, the text goes A, then B + A, then C + B + A, one message per line.
			string strMessage = exception.Message;
			Exception exIn = exception.InnerException;
			while(exIn != null)
			{
				strMessage = exIn.Message + Environment.NewLine + strMessage;
				exIn = exIn.InnerException;
			}
			this.txtInformations.Text +=  strMessage + Environment.NewLine
				+ "Pile des appels : " + Environment.NewLine
				+ exception.StackTrace;

			// Collapses the details using the designer sizes: the action frame drops from 224 to
			// 107 and the form loses 117, the same amounts llblInformations_Click adds back.
			this.txtCadreActions.Height -= this.txtCadreInformations.Height;
			this.Height -= this.txtCadreInformations.Height;
		}

		private void BDException_Shown(object sender, EventArgs e)
		{
		}


		private void btnFermer_Click(object sender, EventArgs e)
		{
			this.Close();
		}


		private void llblInformations_Click(object sender, EventArgs e)
		{
			this.SuspendLayout();

			this.Height += this.txtCadreInformations.Height;

			// On agrandit le cadre des actions comme pour pas qu'il se décentre
			this.txtCadreActions.Height += this.txtCadreInformations.Height;

			// on affiche le cadre et le controle des infos
			this.txtCadreInformations.Visible = true;
			this.txtInformations.Visible = true;

			// les infos sont au dessus des actions
			this.txtInformations.BringToFront();

			// Disabling the link stops a second click from growing the form by another 117 pixels.
			this.llblInformations.Enabled = false;

			this.ResumeLayout();
		}


		private void llblCopier_Click(object sender, EventArgs e)
		{
			// Works even while the details are hidden, because the text is filled in the
			// constructor.
			Clipboard.Clear();
			Clipboard.SetText(this.txtInformations.Text);
		}
	}
}
