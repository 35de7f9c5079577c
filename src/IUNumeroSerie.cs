/*
 * Dialog for choosing evaluation or installation mode; for installation, the user types a
 * 16-character serial number across four boxes of four characters. Typing moves focus from box to
 * box, and the installation radio button enables or disables the boxes. The OK button checks the
 * conditions checkbox, the box lengths, and then the number against each stored code through
 * NumeroSerie.DecrypterNumeroSerie. A caller can prefill the boxes through NumeroSerieActuel and
 * read the typed value back through NumeroSerieSaisi.
 */
namespace CALRITRA.Compagnons.Partagees
{
    using System.Windows.Forms;

    /// <summary>
    /// Boîte de dialogue servant à activer le mode d'utilisation d'un CoMPAGNoN.
    /// </summary>
    public class IUNumeroSerie : System.Windows.Forms.Form
    {
        #region Enfants (privé)
        
        internal Panel pnlCommandes;
        internal GroupBox gpbLigne;
        internal Button btnValider;
        internal Button btnAnnuler;
        private System.Windows.Forms.Panel pnlTitre;
        private System.Windows.Forms.PictureBox picLesCompagnons;
        private System.Windows.Forms.GroupBox gpbLicence;
        private System.Windows.Forms.RadioButton rdbEvaluation;
        private System.Windows.Forms.RadioButton rdbInstallation;
        private System.Windows.Forms.Label lblEvaluation;
        private System.Windows.Forms.Label lblInstallation;
        private System.Windows.Forms.TextBox txtNS1;
        private System.Windows.Forms.TextBox txtNS2;
        private System.Windows.Forms.TextBox txtNS3;
        private System.Windows.Forms.TextBox txtNS4;
        private System.Windows.Forms.PictureBox picIcone;
        private System.Windows.Forms.RichTextBox rtbConditions;
        private CheckBox chkJAccepte;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Privés

        /// <summary>
        /// Codes tried in turn when checking a serial number; with an empty list every number is
        /// rejected as invalid.
        /// </summary>
        private System.Collections.Generic.List<char> codesCompagnon = new System.Collections.Generic.List<char>();

        #endregion


        #region Constructeur

        /// <summary>
        /// Constructeur.
        /// </summary>
        public IUNumeroSerie(char codeCompagnon)
        {
            InitializeComponent();
            this.codesCompagnon.Add(codeCompagnon);
        }

        public IUNumeroSerie(System.Collections.Generic.List<char> codesCompagnon)
        {
            InitializeComponent();
            // Keeps the caller's list itself, not a copy, so changes the caller makes later are
            // seen at validation.
            this.codesCompagnon = codesCompagnon;
        }

        #endregion


        #region Code généré par le Concepteur de formulaires Windows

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IUNumeroSerie));
            this.pnlCommandes = new System.Windows.Forms.Panel();
            this.chkJAccepte = new System.Windows.Forms.CheckBox();
            this.gpbLigne = new System.Windows.Forms.GroupBox();
            this.btnValider = new System.Windows.Forms.Button();
            this.btnAnnuler = new System.Windows.Forms.Button();
            this.pnlTitre = new System.Windows.Forms.Panel();
            this.picIcone = new System.Windows.Forms.PictureBox();
            this.picLesCompagnons = new System.Windows.Forms.PictureBox();
            this.gpbLicence = new System.Windows.Forms.GroupBox();
            this.txtNS4 = new System.Windows.Forms.TextBox();
            this.txtNS3 = new System.Windows.Forms.TextBox();
            this.txtNS2 = new System.Windows.Forms.TextBox();
            this.txtNS1 = new System.Windows.Forms.TextBox();
            this.lblInstallation = new System.Windows.Forms.Label();
            this.lblEvaluation = new System.Windows.Forms.Label();
            this.rdbInstallation = new System.Windows.Forms.RadioButton();
            this.rdbEvaluation = new System.Windows.Forms.RadioButton();
            this.rtbConditions = new System.Windows.Forms.RichTextBox();
            GroupBox gpbLigneB = new GroupBox();
            this.pnlCommandes.SuspendLayout();
            this.pnlTitre.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLesCompagnons)).BeginInit();
            this.gpbLicence.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlCommandes
            // 
            this.pnlCommandes.Controls.Add(this.chkJAccepte);
            this.pnlCommandes.Controls.Add(this.gpbLigne);
            this.pnlCommandes.Controls.Add(this.btnValider);
            this.pnlCommandes.Controls.Add(this.btnAnnuler);
            this.pnlCommandes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlCommandes.Location = new System.Drawing.Point(0, 386);
            this.pnlCommandes.Name = "pnlCommandes";
            this.pnlCommandes.Size = new System.Drawing.Size(412, 46);
            this.pnlCommandes.TabIndex = 2;
            // 
            // chkJAccepte
            // 
            this.chkJAccepte.Checked = true;
            this.chkJAccepte.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkJAccepte.Location = new System.Drawing.Point(12, 13);
            this.chkJAccepte.Name = "chkJAccepte";
            this.chkJAccepte.Size = new System.Drawing.Size(224, 16);
            this.chkJAccepte.TabIndex = 4;
            this.chkJAccepte.Text = "J\'accepte les conditions d\'utilisation";
            // 
            // gpbLigne
            // 
            this.gpbLigne.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gpbLigne.Location = new System.Drawing.Point(0, -2);
            this.gpbLigne.Name = "gpbLigne";
            this.gpbLigne.Size = new System.Drawing.Size(432, 4);
            this.gpbLigne.TabIndex = 0;
            this.gpbLigne.TabStop = false;
            // 
            // btnValider
            // 
            this.btnValider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnValider.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnValider.Image = ((System.Drawing.Image)(resources.GetObject("btnValider.Image")));
            this.btnValider.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.btnValider.Location = new System.Drawing.Point(252, 10);
            this.btnValider.Name = "btnValider";
            this.btnValider.Size = new System.Drawing.Size(72, 24);
            this.btnValider.TabIndex = 2;
            this.btnValider.Text = "&Ok";
            this.btnValider.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnValider.Click += new System.EventHandler(this.btnValider_Click);
            // 
            // btnAnnuler
            // 
            this.btnAnnuler.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAnnuler.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnAnnuler.Image = ((System.Drawing.Image)(resources.GetObject("btnAnnuler.Image")));
            this.btnAnnuler.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.btnAnnuler.Location = new System.Drawing.Point(332, 10);
            this.btnAnnuler.Name = "btnAnnuler";
            this.btnAnnuler.Size = new System.Drawing.Size(72, 24);
            this.btnAnnuler.TabIndex = 3;
            this.btnAnnuler.Text = "&Annuler";
            this.btnAnnuler.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAnnuler.Click += new System.EventHandler(this.btnAnnuler_Click);
            // 
            // pnlTitre
            // 
            this.pnlTitre.BackColor = System.Drawing.Color.White;
            this.pnlTitre.Controls.Add(this.picIcone);
            this.pnlTitre.Controls.Add(this.picLesCompagnons);
            this.pnlTitre.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitre.Location = new System.Drawing.Point(0, 0);
            this.pnlTitre.Name = "pnlTitre";
            this.pnlTitre.Size = new System.Drawing.Size(412, 80);
            this.pnlTitre.TabIndex = 0;
            // 
            // picIcone
            // 
            this.picIcone.Location = new System.Drawing.Point(368, 8);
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
            // gpbLicence
            // 
            this.gpbLicence.Controls.Add(this.txtNS4);
            this.gpbLicence.Controls.Add(this.txtNS3);
            this.gpbLicence.Controls.Add(this.txtNS2);
            this.gpbLicence.Controls.Add(this.txtNS1);
            this.gpbLicence.Controls.Add(this.lblInstallation);
            this.gpbLicence.Controls.Add(this.lblEvaluation);
            this.gpbLicence.Controls.Add(this.rdbInstallation);
            this.gpbLicence.Controls.Add(this.rdbEvaluation);
            this.gpbLicence.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gpbLicence.Location = new System.Drawing.Point(8, 88);
            this.gpbLicence.Name = "gpbLicence";
            this.gpbLicence.Size = new System.Drawing.Size(396, 200);
            this.gpbLicence.TabIndex = 1;
            this.gpbLicence.TabStop = false;
            this.gpbLicence.Text = "Compagnon";
            // 
            // txtNS4
            // 
            this.txtNS4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtNS4.Location = new System.Drawing.Point(180, 172);
            this.txtNS4.MaxLength = 4;
            this.txtNS4.Name = "txtNS4";
            this.txtNS4.Size = new System.Drawing.Size(52, 20);
            this.txtNS4.TabIndex = 7;
            this.txtNS4.TextChanged += new System.EventHandler(this.txtNS_TextChanged);
            // 
            // txtNS3
            // 
            this.txtNS3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtNS3.Location = new System.Drawing.Point(124, 172);
            this.txtNS3.MaxLength = 4;
            this.txtNS3.Name = "txtNS3";
            this.txtNS3.Size = new System.Drawing.Size(52, 20);
            this.txtNS3.TabIndex = 6;
            this.txtNS3.TextChanged += new System.EventHandler(this.txtNS_TextChanged);
            // 
            // txtNS2
            // 
            this.txtNS2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtNS2.Location = new System.Drawing.Point(68, 172);
            this.txtNS2.MaxLength = 4;
            this.txtNS2.Name = "txtNS2";
            this.txtNS2.Size = new System.Drawing.Size(52, 20);
            this.txtNS2.TabIndex = 5;
            this.txtNS2.TextChanged += new System.EventHandler(this.txtNS_TextChanged);
            // 
            // txtNS1
            // 
            this.txtNS1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtNS1.Location = new System.Drawing.Point(12, 172);
            this.txtNS1.MaxLength = 4;
            this.txtNS1.Name = "txtNS1";
            this.txtNS1.Size = new System.Drawing.Size(52, 20);
            this.txtNS1.TabIndex = 4;
            this.txtNS1.TextChanged += new System.EventHandler(this.txtNS_TextChanged);
            // 
            // lblInstallation
            // 
            this.lblInstallation.Location = new System.Drawing.Point(12, 128);
            this.lblInstallation.Name = "lblInstallation";
            this.lblInstallation.Size = new System.Drawing.Size(364, 40);
            this.lblInstallation.TabIndex = 3;
            this.lblInstallation.Text = "Saisissez ici le numéro de série (transmis par votre distributeur ou par les CoMP" +
                "AGNoNS d\'Calritra) afin de pouvoir utiliser le produit Compagnon en version compl" +
                "ète.";
            // 
            // lblEvaluation
            // 
            this.lblEvaluation.Location = new System.Drawing.Point(12, 44);
            this.lblEvaluation.Name = "lblEvaluation";
            this.lblEvaluation.Size = new System.Drawing.Size(368, 56);
            this.lblEvaluation.TabIndex = 1;
            this.lblEvaluation.Text = resources.GetString("lblEvaluation.Text");
            // 
            // rdbInstallation
            // 
            this.rdbInstallation.Checked = true;
            this.rdbInstallation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdbInstallation.Location = new System.Drawing.Point(8, 104);
            this.rdbInstallation.Name = "rdbInstallation";
            this.rdbInstallation.Size = new System.Drawing.Size(116, 24);
            this.rdbInstallation.TabIndex = 2;
            this.rdbInstallation.TabStop = true;
            this.rdbInstallation.Text = "Version d\'installation";
            this.rdbInstallation.CheckedChanged += new System.EventHandler(this.rdbInstallation_CheckedChanged);
            // 
            // rdbEvaluation
            // 
            this.rdbEvaluation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdbEvaluation.Location = new System.Drawing.Point(8, 20);
            this.rdbEvaluation.Name = "rdbEvaluation";
            this.rdbEvaluation.Size = new System.Drawing.Size(116, 24);
            this.rdbEvaluation.TabIndex = 0;
            this.rdbEvaluation.Text = "Version d\'évaluation";
            // 
            // rtbConditions
            // 
            this.rtbConditions.Location = new System.Drawing.Point(8, 296);
            this.rtbConditions.Name = "rtbConditions";
            this.rtbConditions.ReadOnly = true;
            this.rtbConditions.Size = new System.Drawing.Size(396, 84);
            this.rtbConditions.TabIndex = 3;
            this.rtbConditions.Text = resources.GetString("rtbConditions.Text");
            // 
            // gpbLigneB
            // 
            gpbLigneB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                    | System.Windows.Forms.AnchorStyles.Right)));
            gpbLigneB.Location = new System.Drawing.Point(0, 78);
            gpbLigneB.Name = "gpbLigneB";
            gpbLigneB.Size = new System.Drawing.Size(418, 2);
            gpbLigneB.TabIndex = 9;
            gpbLigneB.TabStop = false;
            // 
            // IUNumeroSerie
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnAnnuler;
            this.ClientSize = new System.Drawing.Size(412, 432);
            this.ControlBox = false;
            this.Controls.Add(gpbLigneB);
            this.Controls.Add(this.rtbConditions);
            this.Controls.Add(this.gpbLicence);
            this.Controls.Add(this.pnlTitre);
            this.Controls.Add(this.pnlCommandes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "IUNumeroSerie";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Définition du mode d\'utilisation";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.IUNumeroSerie_Load);
            this.pnlCommandes.ResumeLayout(false);
            this.pnlTitre.ResumeLayout(false);
            this.pnlTitre.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLesCompagnons)).EndInit();
            this.gpbLicence.ResumeLayout(false);
            this.gpbLicence.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Méthodes (privé)

        /// <summary>
        /// Charge le formulaire.
        /// </summary>
        /// <param name="sender">Objet demandant l'évènement.</param>
        /// <param name="e">Arguments de l'évènement.</param>
        private void IUNumeroSerie_Load(object sender, System.EventArgs e)
        {
            this.gpbLicence.Text = Application.ProductName;
            try
            {
                // Owner is null when the form is shown without one; the resulting exception is
                // swallowed and the icon stays empty.
                this.picIcone.Image = System.Drawing.Bitmap.FromHicon(this.Owner.Icon.Handle);
            }
            catch (System.Exception)
            { }
            // Sends one Tab keystroke so focus moves forward one control once the form has loaded.
            System.Windows.Forms.SendKeys.Send("{TAB}");
        }


        /// <summary>
        /// Active la saisie du numéro de série selon le mode choisi.
        /// </summary>
        /// <param name="sender">Objet demandant l'évènement.</param>
        /// <param name="e">Arguments de l'évènement.</param>
        private void rdbInstallation_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only this radio button is wired, but checking evaluation unchecks it within the
            // shared group box, so the handler runs on both changes.
            this.txtNS1.Enabled = this.rdbInstallation.Checked;
            this.txtNS2.Enabled = this.rdbInstallation.Checked;
            this.txtNS3.Enabled = this.rdbInstallation.Checked;
            this.txtNS4.Enabled = this.rdbInstallation.Checked;
        }



        /// <summary>
        /// Envoi de la mise à jour et fermeture du formulaire.
        /// </summary>
        /// <param name="sender">Objet demandant l'évènement.</param>
        /// <param name="e">Arguments de l'évènement.</param>
        private void btnValider_Click(object sender, System.EventArgs e)
        {
            // Unchecked conditions end the dialog as cancelled with no message, since setting
            // DialogResult on a modal form closes it.
            if(!this.chkJAccepte.Checked)
            {
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            if (this.rdbEvaluation.Checked)
            {
                // Evaluation mode records its license type and skips the serial number check.
                NumeroSerie.TypeLicence = NSTypeLicence.Evaluation;
            }
            else
            {
                // Vérification du N° de Série.
                if (this.txtNS1.Text.Length != 4 ||
                    this.txtNS2.Text.Length != 4 ||
                    this.txtNS3.Text.Length != 4 ||
                    this.txtNS4.Text.Length != 4)
                {
                    // Returning without setting DialogResult keeps the dialog open, because the OK
                    // button has no DialogResult of its own.
                    MessageBox.Show(
                        "Le numéro de série n\'est pas correctement saisie !",
                        Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation
                    );
                    return;
                }
                bool trouve = false;
                foreach (char code in this.codesCompagnon)
                {
                    // Each code is tried on the same 16-character string, stopping at the first
                    // one accepted.
                    if (NumeroSerie.DecrypterNumeroSerie(this.txtNS1.Text + this.txtNS2.Text + this.txtNS3.Text + this.txtNS4.Text, code))
                    {
                        trouve = true;
                        break;
                    }
                }
                if (!trouve)
                {
                    MessageBox.Show("Le numéro de série est invalide !", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // Tout est bon.
            DialogResult = DialogResult.OK;
        }


        /// <summary>
        /// Annule la mise à jour des informations et ferme le formulaire.
        /// </summary>
        /// <param name="sender">Objet demandant l'évènement.</param>
        /// <param name="e">Arguments de l'évènement.</param>
        private void btnAnnuler_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shared by all four boxes. When one reaches four characters, focus moves forward to the
        /// next control, nested ones included, wrapping at the end. Filling a box through
        /// NumeroSerieActuel triggers this too.
        /// </summary>
        private void txtNS_TextChanged(object sender, System.EventArgs e)
        {
            // Passage automatique au champ suivant si le nombre de caractères est atteint.
            if (((System.Windows.Forms.TextBox)sender).Text.Length == 4)
                this.SelectNextControl((System.Windows.Forms.Control)sender, true, false, true, true);
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Numéro de série saisi.
        /// </summary>
        public string NumeroSerieSaisi
        {
            // Joins the four boxes without separators, giving at most 16 characters, with no
            // length check.
            get { return this.txtNS1.Text + this.txtNS2.Text + this.txtNS3.Text + this.txtNS4.Text; }
        }

        /// <summary>
        /// Intialise l'ancien numéro de série.
        /// </summary>
        public string NumeroSerieActuel
        {
            set
            {
                try
                {
                    // Splits a value into four slices, so ABCDEFGHIJKLMNOP gives ABCD, EFGH, IJKL
                    // and MNOP. A shorter value makes Substring throw, and the exception is
                    // swallowed, leaving the earlier boxes filled. Ten characters fill only the
                    // first two boxes, a null value fills none, and characters past 16 are
                    // ignored.
                    this.txtNS1.Text = value.Substring(0, 4);
                    this.txtNS2.Text = value.Substring(4, 4);
                    this.txtNS3.Text = value.Substring(8, 4);
                    this.txtNS4.Text = value.Substring(12, 4);
                }
                catch
                { }
            }
        }

        #endregion
    }
}
