/*
 * Drives a two-stage extraction workflow from a single window, with a TrtDatim instance doing the
 * data work and reporting failures through its ErrMess text. In module A the user picks a zipped
 * extraction sheet. The sheet is checked and read for its FINESS, year and period, and the saved
 * runs in the sauvegarde folder beside the GENRSA or AGRAF executable are listed. Choosing one of
 * those runs starts the grouped-RSS coherence check and the DATIM processing, after which
 * SecRssCand.zip can be exported. In module B a secured file of definitive RSS is imported, then
 * SecRssCtl.zip and a printable list of RSS numbers are produced. The status and palliative-care
 * choices go through the Config table of the Access database: they are written by CopieStatut and
 * CopieSP and read back by RecupStatut and RecupSP, and a stored export flag decides which buttons
 * start enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.IO;
using System.Text;
using QUATEVIA.API.PP.UTILS.BD; //accès à Access

namespace ExtractDatim {
	/// <summary>
	/// Description résumée de Form1.
	/// </summary>
	public class ExtractDatim : System.Windows.Forms.Form {
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnExportFicEtab;
		private System.Windows.Forms.Button btnTrtFicReq;
		private System.Windows.Forms.Button btnQuitter;
		private System.Windows.Forms.Button btnRechFic1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnClrFic1;
        private StatusBar sbTrt;
		private System.Windows.Forms.ProgressBar pBar;
		private System.Windows.Forms.Button btnClrFic4;
		private System.Windows.Forms.Button btnRechFic4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnImportFicCtlTAS;
        /// <summary>
        /// Describes the running executable; its DirectoryName is the base to which every
        /// configured relative path ("bd", "wks", "wksFicRSS", "FicDef") is appended.
        /// </summary>
        FileInfo fi;
        /// <summary>
        /// Helper object whose Init text fills label3 and whose ExistFolder checks the sauvegarde
        /// folder before saved runs are searched.
        /// </summary>
        Gestion.Fonctions oFct; // id mise à jour
        /// <summary>
        /// sPathApplication is the executable folder; sCnxStr is the Jet connection string passed
        /// to tt_DATIM, built once in the constructor.
        /// </summary>
        string sPathApplication, sCnxStr;
		private System.Windows.Forms.Button btnExportFicCtl;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// Shared processing object: every step reads its ErrMess after a failed call, so the
		/// message always belongs to the last call made on it.
		/// </summary>
		TrtDatim oTrt;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkSSR;
        private System.Windows.Forms.CheckBox chkLS;
        private System.Windows.Forms.CheckBox chkPSY;
		private System.Windows.Forms.ComboBox cmbTypEtab;
		private System.Windows.Forms.TextBox lblFicDatim;
		private System.Windows.Forms.TextBox lblFicCtlTAS;
		private AxXceedZipLib.AxXceedZip axXceedZip1;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.RadioButton rbtDGF;
		private System.Windows.Forms.RadioButton rbtOQN;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.GroupBox gpbParametres;
		private System.Windows.Forms.GroupBox gpbTraitement;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Each entry is a label such as "Traitement du 05/03/2009 à 14:22:10" built from a saved
		/// file name; btnTrtFicReq_Click parses this exact text back, so the wording must not
		/// change.
		/// </summary>
		private System.Windows.Forms.ListBox lstRSSCand;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton rbtindiff;
		private System.Windows.Forms.RadioButton rbtUM;
		private System.Windows.Forms.RadioButton rbtLitsDedies;
		/// <summary>
		/// Enabled only around the VerifCoher call in btnTrtFicReq_Click; each tick invalidates the
		/// form so it is asked to repaint during the check.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnListNumRSS;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.IContainer components;
		//info-bulle des chemins affichés, créée au premier survol
		private ToolTip ToolTipTrail;


		public ExtractDatim() {
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
            // The executable folder becomes the root for the database, work folders and output
            // files used throughout the form.
            fi = new FileInfo(Application.ExecutablePath);
            sPathApplication = fi.DirectoryName;
            oTrt = new TrtDatim();
            oFct = new Gestion.Fonctions();
			// Selects "1: CHU" so SelectedIndex+1 later yields establishment type 1 instead of 0.
			cmbTypEtab.SelectedIndex=0;
            // The "bd" setting is concatenated directly to the folder name, so the configured
            // value must begin with a path separator.
            String sPathLogiciel = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["bd"];
            sCnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source="+sPathLogiciel;
			//initialisation de la classe
			oTrt = new TrtDatim();
			// label3 uses a 5-point font in the control colour, so this text is barely visible on
			// the form.
			label3.Text = oFct.Init();

            //détection si on a déjà choisi un statut et le type d'unité de soins palliatifs
            if (oTrt.RechExportOK()) // il y a déjà eu un traitement pour cet établissement
            {
                // A previous export was recorded, so module B's file search and clear buttons
                // start enabled; processing stays disabled until a sheet is loaded.
                btnRechFic1.Enabled=true;
					btnClrFic1.Enabled=true;
					btnImportFicCtlTAS.Enabled=false;
				
				btnRechFic4.Enabled=true;
					btnClrFic4.Enabled=true; 
				btnTrtFicReq.Enabled=false;
				
			
			}
			else //l'établissement n'a pas encore utilisé le logiciel
			{
				
				// No previous export: module B stays locked, and only the module A search and
				// clear buttons keep their designer state.
				btnImportFicCtlTAS.Enabled=false;
				btnRechFic4.Enabled=false;
					btnClrFic4.Enabled=false; 

			
				btnTrtFicReq.Enabled=false;
				
			
			}
			// Status 2 selects ex-OQN and enables the palliative-care choices; any other value,
			// including an unset one, falls to the ex-DGF branch.
			int lStatut=oTrt.RecupStatut();//1=ex-DGF, 2=ex-OQN
			int lSp=oTrt.RecupSP();//0,1,2 soins palliatif pour les ex-OQN
			//positionnement du statut de l'utilisateur
			if(lStatut==2)
			{
				rbtOQN.Checked=true;
				rbtindiff.Enabled=true;
				rbtUM.Enabled=true;
				rbtLitsDedies.Enabled=true;
				//modif 03/04/2009
				if(lSp==1)
				{
					// SP 1 maps to the medical-unit choice and 2 to dedicated beds; any other
					// stored value shows the undifferentiated choice.
					rbtUM.Checked=true;
				}
				else if(lSp==2)
				{
					rbtLitsDedies.Checked=true;
				}
				else //0 ou FV7 (qui concerne ex-DGF)
				{
						rbtindiff.Checked=true;
				}
			}
			else
			{
				// For ex-DGF the palliative choice is forced to undifferentiated and locked, which
				// is what CopieSP will later store as 0.
				rbtindiff.Checked=true;
				rbtDGF.Checked=true;
				rbtindiff.Enabled=false;
				rbtUM.Enabled=false;
				rbtLitsDedies.Enabled=false;
			
			}

		

		
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(components != null) {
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExtractDatim));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.gpbTraitement = new System.Windows.Forms.GroupBox();
			this.lstRSSCand = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnClrFic1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblFicDatim = new System.Windows.Forms.TextBox();
			this.btnRechFic1 = new System.Windows.Forms.Button();
			this.axXceedZip1 = new AxXceedZipLib.AxXceedZip();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.gpbParametres = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbtLitsDedies = new System.Windows.Forms.RadioButton();
			this.rbtUM = new System.Windows.Forms.RadioButton();
			this.rbtindiff = new System.Windows.Forms.RadioButton();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.rbtOQN = new System.Windows.Forms.RadioButton();
			this.rbtDGF = new System.Windows.Forms.RadioButton();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.chkSSR = new System.Windows.Forms.CheckBox();
			this.chkLS = new System.Windows.Forms.CheckBox();
			this.chkPSY = new System.Windows.Forms.CheckBox();
			this.cmbTypEtab = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.btnTrtFicReq = new System.Windows.Forms.Button();
			this.btnExportFicEtab = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnListNumRSS = new System.Windows.Forms.Button();
			this.lblFicCtlTAS = new System.Windows.Forms.TextBox();
			this.btnClrFic4 = new System.Windows.Forms.Button();
			this.btnRechFic4 = new System.Windows.Forms.Button();
			this.btnImportFicCtlTAS = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.btnExportFicCtl = new System.Windows.Forms.Button();
			this.btnQuitter = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.sbTrt = new System.Windows.Forms.StatusBar();
			this.pBar = new System.Windows.Forms.ProgressBar();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.gpbTraitement.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).BeginInit();
			this.gpbParametres.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.gpbTraitement);
			this.groupBox1.Controls.Add(this.gpbParametres);
			this.groupBox1.Controls.Add(this.btnTrtFicReq);
			this.groupBox1.Controls.Add(this.btnExportFicEtab);
			this.groupBox1.Location = new System.Drawing.Point(16, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(688, 400);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Avant tirage au sort (Module A)";
			// 
			// gpbTraitement
			// 
			this.gpbTraitement.Controls.Add(this.lstRSSCand);
			this.gpbTraitement.Controls.Add(this.label2);
			this.gpbTraitement.Controls.Add(this.btnClrFic1);
			this.gpbTraitement.Controls.Add(this.label1);
			this.gpbTraitement.Controls.Add(this.lblFicDatim);
			this.gpbTraitement.Controls.Add(this.btnRechFic1);
			this.gpbTraitement.Controls.Add(this.axXceedZip1);
			this.gpbTraitement.Controls.Add(this.button1);
			this.gpbTraitement.Controls.Add(this.button2);
			this.gpbTraitement.Location = new System.Drawing.Point(8, 184);
			this.gpbTraitement.Name = "gpbTraitement";
			this.gpbTraitement.Size = new System.Drawing.Size(672, 176);
			this.gpbTraitement.TabIndex = 20;
			this.gpbTraitement.TabStop = false;
			this.gpbTraitement.Text = "Traitement";
			// 
			// lstRSSCand
			// 
			this.lstRSSCand.Location = new System.Drawing.Point(160, 56);
			this.lstRSSCand.Name = "lstRSSCand";
			this.lstRSSCand.Size = new System.Drawing.Size(432, 108);
			this.lstRSSCand.TabIndex = 23;
			this.lstRSSCand.DoubleClick += new System.EventHandler(this.btnTrtFicReq_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 21);
			this.label2.TabIndex = 22;
			this.label2.Text = "Fichier RSS groupé";
			// 
			// btnClrFic1
			// 
			this.btnClrFic1.Image = ((System.Drawing.Image)(resources.GetObject("btnClrFic1.Image")));
			this.btnClrFic1.Location = new System.Drawing.Point(632, 24);
			this.btnClrFic1.Name = "btnClrFic1";
			this.btnClrFic1.Size = new System.Drawing.Size(24, 23);
			this.btnClrFic1.TabIndex = 13;
			this.btnClrFic1.Click += new System.EventHandler(this.btnClrFic_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 21);
			this.label1.TabIndex = 1;
			this.label1.Text = "Feuille d\'extraction DATIM";
			// 
			// lblFicDatim
			// 
			this.lblFicDatim.Location = new System.Drawing.Point(160, 24);
			this.lblFicDatim.Name = "lblFicDatim";
			this.lblFicDatim.ReadOnly = true;
			this.lblFicDatim.Size = new System.Drawing.Size(432, 20);
			this.lblFicDatim.TabIndex = 19;
			this.lblFicDatim.Text = "";
			this.lblFicDatim.MouseHover += new System.EventHandler(this.lblFicDatim_MouseHover);
			// 
			// btnRechFic1
			// 
			this.btnRechFic1.Image = ((System.Drawing.Image)(resources.GetObject("btnRechFic1.Image")));
			this.btnRechFic1.Location = new System.Drawing.Point(600, 24);
			this.btnRechFic1.Name = "btnRechFic1";
			this.btnRechFic1.Size = new System.Drawing.Size(24, 23);
			this.btnRechFic1.TabIndex = 8;
			this.btnRechFic1.Click += new System.EventHandler(this.btnRechFic_Click);
			// 
			// axXceedZip1
			// 
			this.axXceedZip1.ContainingControl = this;
			this.axXceedZip1.Enabled = true;
			this.axXceedZip1.Location = new System.Drawing.Point(8, 136);
			this.axXceedZip1.Name = "axXceedZip1";
			this.axXceedZip1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axXceedZip1.OcxState")));
			this.axXceedZip1.Size = new System.Drawing.Size(32, 32);
			this.axXceedZip1.TabIndex = 20;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(8, 104);
			this.button1.Name = "button1";
			this.button1.TabIndex = 15;
			this.button1.Text = "creer zip";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(48, 136);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(88, 23);
			this.button2.TabIndex = 28;
			this.button2.Text = "creer zipsecur";
			this.button2.Visible = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// gpbParametres
			// 
			this.gpbParametres.Controls.Add(this.groupBox3);
			this.gpbParametres.Controls.Add(this.groupBox5);
			this.gpbParametres.Controls.Add(this.groupBox4);
			this.gpbParametres.Controls.Add(this.cmbTypEtab);
			this.gpbParametres.Controls.Add(this.label7);
			this.gpbParametres.Location = new System.Drawing.Point(8, 24);
			this.gpbParametres.Name = "gpbParametres";
			this.gpbParametres.Size = new System.Drawing.Size(672, 152);
			this.gpbParametres.TabIndex = 16;
			this.gpbParametres.TabStop = false;
			this.gpbParametres.Text = "Paramètres";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.rbtLitsDedies);
			this.groupBox3.Controls.Add(this.rbtUM);
			this.groupBox3.Controls.Add(this.rbtindiff);
			this.groupBox3.Location = new System.Drawing.Point(240, 24);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(256, 112);
			this.groupBox3.TabIndex = 21;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Unité de soins palliatifs (Ex-OQN uniquement)";
			// 
			// rbtLitsDedies
			// 
			this.rbtLitsDedies.Location = new System.Drawing.Point(16, 72);
			this.rbtLitsDedies.Name = "rbtLitsDedies";
			this.rbtLitsDedies.TabIndex = 2;
			this.rbtLitsDedies.Text = "lits dédiés";
			// 
			// rbtUM
			// 
			this.rbtUM.Location = new System.Drawing.Point(16, 48);
			this.rbtUM.Name = "rbtUM";
			this.rbtUM.TabIndex = 1;
			this.rbtUM.Text = "unité médicale";
			// 
			// rbtindiff
			// 
			this.rbtindiff.Checked = true;
			this.rbtindiff.Location = new System.Drawing.Point(16, 24);
			this.rbtindiff.Name = "rbtindiff";
			this.rbtindiff.TabIndex = 0;
			this.rbtindiff.TabStop = true;
			this.rbtindiff.Text = "indifférenciée";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.rbtOQN);
			this.groupBox5.Controls.Add(this.rbtDGF);
			this.groupBox5.Location = new System.Drawing.Point(8, 24);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(224, 64);
			this.groupBox5.TabIndex = 10;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Statut de l\'établissement";
			// 
			// rbtOQN
			// 
			this.rbtOQN.Location = new System.Drawing.Point(136, 24);
			this.rbtOQN.Name = "rbtOQN";
			this.rbtOQN.Size = new System.Drawing.Size(64, 24);
			this.rbtOQN.TabIndex = 1;
			this.rbtOQN.Text = "ex-OQN";
			this.rbtOQN.CheckedChanged += new System.EventHandler(this.rbtOQN_CheckedChanged);
			// 
			// rbtDGF
			// 
			this.rbtDGF.Checked = true;
			this.rbtDGF.Location = new System.Drawing.Point(16, 24);
			this.rbtDGF.Name = "rbtDGF";
			this.rbtDGF.Size = new System.Drawing.Size(72, 24);
			this.rbtDGF.TabIndex = 0;
			this.rbtDGF.TabStop = true;
			this.rbtDGF.Text = "ex-DGF";
			this.rbtDGF.CheckedChanged += new System.EventHandler(this.rbtDGF_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.chkSSR);
			this.groupBox4.Controls.Add(this.chkLS);
			this.groupBox4.Controls.Add(this.chkPSY);
			this.groupBox4.Location = new System.Drawing.Point(504, 24);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(160, 112);
			this.groupBox4.TabIndex = 3;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Présence d\'un service de :";
			// 
			// chkSSR
			// 
			this.chkSSR.Location = new System.Drawing.Point(8, 16);
			this.chkSSR.Name = "chkSSR";
			this.chkSSR.TabIndex = 0;
			this.chkSSR.Text = "SSR";
			// 
			// chkLS
			// 
			this.chkLS.Location = new System.Drawing.Point(8, 40);
			this.chkLS.Name = "chkLS";
			this.chkLS.TabIndex = 1;
			this.chkLS.Text = "Long séjour";
			// 
			// chkPSY
			// 
			this.chkPSY.Location = new System.Drawing.Point(8, 64);
			this.chkPSY.Name = "chkPSY";
			this.chkPSY.TabIndex = 2;
			this.chkPSY.Text = "Psychiatrie";
			// 
			// cmbTypEtab
			// 
			this.cmbTypEtab.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTypEtab.Items.AddRange(new object[] {
															"1: CHU",
															"2: CH ",
															"3: PSPH",
															"4: CLCC",
															"5: HL"});
			this.cmbTypEtab.Location = new System.Drawing.Point(112, 112);
			this.cmbTypEtab.Name = "cmbTypEtab";
			this.cmbTypEtab.Size = new System.Drawing.Size(121, 21);
			this.cmbTypEtab.TabIndex = 6;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 104);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 32);
			this.label7.TabIndex = 9;
			this.label7.Text = "Type d\'établissement";
			// 
			// btnTrtFicReq
			// 
			this.btnTrtFicReq.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnTrtFicReq.Location = new System.Drawing.Point(16, 368);
			this.btnTrtFicReq.Name = "btnTrtFicReq";
			this.btnTrtFicReq.Size = new System.Drawing.Size(176, 23);
			this.btnTrtFicReq.TabIndex = 10;
			this.btnTrtFicReq.Text = "Traiter";
			this.btnTrtFicReq.Click += new System.EventHandler(this.btnTrtFicReq_Click);
			// 
			// btnExportFicEtab
			// 
			this.btnExportFicEtab.Enabled = false;
			this.btnExportFicEtab.Location = new System.Drawing.Point(496, 368);
			this.btnExportFicEtab.Name = "btnExportFicEtab";
			this.btnExportFicEtab.Size = new System.Drawing.Size(176, 23);
			this.btnExportFicEtab.TabIndex = 7;
			this.btnExportFicEtab.Text = "Exporter";
			this.btnExportFicEtab.Click += new System.EventHandler(this.btnExportFicEtab_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnListNumRSS);
			this.groupBox2.Controls.Add(this.lblFicCtlTAS);
			this.groupBox2.Controls.Add(this.btnClrFic4);
			this.groupBox2.Controls.Add(this.btnRechFic4);
			this.groupBox2.Controls.Add(this.btnImportFicCtlTAS);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.btnExportFicCtl);
			this.groupBox2.Location = new System.Drawing.Point(16, 416);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(688, 120);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Après tirage au sort (Module B)";
			// 
			// btnListNumRSS
			// 
			this.btnListNumRSS.Enabled = false;
			this.btnListNumRSS.Location = new System.Drawing.Point(496, 56);
			this.btnListNumRSS.Name = "btnListNumRSS";
			this.btnListNumRSS.Size = new System.Drawing.Size(176, 23);
			this.btnListNumRSS.TabIndex = 28;
			this.btnListNumRSS.Text = "Liste des n° RSS à contrôler";
			this.btnListNumRSS.Click += new System.EventHandler(this.btnListNumRSS_Click);
			// 
			// lblFicCtlTAS
			// 
			this.lblFicCtlTAS.Location = new System.Drawing.Point(168, 24);
			this.lblFicCtlTAS.Name = "lblFicCtlTAS";
			this.lblFicCtlTAS.ReadOnly = true;
			this.lblFicCtlTAS.Size = new System.Drawing.Size(440, 20);
			this.lblFicCtlTAS.TabIndex = 27;
			this.lblFicCtlTAS.Text = "";
			this.lblFicCtlTAS.MouseHover += new System.EventHandler(this.lblFicCtlTAS_MouseHover);
			// 
			// btnClrFic4
			// 
			this.btnClrFic4.Enabled = false;
			this.btnClrFic4.Image = ((System.Drawing.Image)(resources.GetObject("btnClrFic4.Image")));
			this.btnClrFic4.Location = new System.Drawing.Point(648, 24);
			this.btnClrFic4.Name = "btnClrFic4";
			this.btnClrFic4.Size = new System.Drawing.Size(24, 23);
			this.btnClrFic4.TabIndex = 26;
			this.btnClrFic4.Click += new System.EventHandler(this.btnClrFic_Click);
			// 
			// btnRechFic4
			// 
			this.btnRechFic4.Enabled = false;
			this.btnRechFic4.Image = ((System.Drawing.Image)(resources.GetObject("btnRechFic4.Image")));
			this.btnRechFic4.Location = new System.Drawing.Point(616, 24);
			this.btnRechFic4.Name = "btnRechFic4";
			this.btnRechFic4.Size = new System.Drawing.Size(24, 23);
			this.btnRechFic4.TabIndex = 25;
			this.btnRechFic4.Click += new System.EventHandler(this.btnRechFic_Click);
			// 
			// btnImportFicCtlTAS
			// 
			this.btnImportFicCtlTAS.Enabled = false;
			this.btnImportFicCtlTAS.Location = new System.Drawing.Point(16, 88);
			this.btnImportFicCtlTAS.Name = "btnImportFicCtlTAS";
			this.btnImportFicCtlTAS.Size = new System.Drawing.Size(176, 23);
			this.btnImportFicCtlTAS.TabIndex = 24;
			this.btnImportFicCtlTAS.Text = "Traiter";
			this.btnImportFicCtlTAS.Click += new System.EventHandler(this.btnImportFicCtlTAS_Click);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(160, 32);
			this.label5.TabIndex = 22;
			this.label5.Text = "Fichier numéros RSS définitifs";
			// 
			// btnExportFicCtl
			// 
			this.btnExportFicCtl.Enabled = false;
			this.btnExportFicCtl.Location = new System.Drawing.Point(496, 88);
			this.btnExportFicCtl.Name = "btnExportFicCtl";
			this.btnExportFicCtl.Size = new System.Drawing.Size(176, 23);
			this.btnExportFicCtl.TabIndex = 17;
			this.btnExportFicCtl.Text = "Exporter";
			this.btnExportFicCtl.Click += new System.EventHandler(this.btnExportFicCtl_Click);
			// 
			// btnQuitter
			// 
			this.btnQuitter.Location = new System.Drawing.Point(616, 568);
			this.btnQuitter.Name = "btnQuitter";
			this.btnQuitter.TabIndex = 1;
			this.btnQuitter.Text = "Quitter";
			this.btnQuitter.Click += new System.EventHandler(this.btnQuitter_Click);
			// 
			// sbTrt
			// 
			this.sbTrt.Location = new System.Drawing.Point(0, 596);
			this.sbTrt.Name = "sbTrt";
			this.sbTrt.Size = new System.Drawing.Size(712, 16);
			this.sbTrt.TabIndex = 2;
			// 
			// pBar
			// 
			this.pBar.Location = new System.Drawing.Point(16, 568);
			this.pBar.Name = "pBar";
			this.pBar.Size = new System.Drawing.Size(576, 23);
			this.pBar.TabIndex = 3;
			this.pBar.Visible = false;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.SystemColors.Control;
			this.label3.Location = new System.Drawing.Point(16, 544);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(0, 11);
			this.label3.TabIndex = 4;
			// 
			// ExtractDatim
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(712, 612);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sbTrt);
			this.Controls.Add(this.btnQuitter);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.pBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "ExtractDatim";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LEDDA (Logiciel d\'extraction de données DATIM)";
			this.Load += new System.EventHandler(this.ExtractDatim_Load);
			this.groupBox1.ResumeLayout(false);
			this.gpbTraitement.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).EndInit();
			this.gpbParametres.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main() {
			// A throwaway TrtDatim is queried before the form exists so that a failure reported in
			// ErrMess stops start-up with a message box.
			TrtDatim oTrt = new TrtDatim();
			oTrt.RechExportOK();

			if (oTrt.ErrMess != "")
			{
				MessageBox.Show(oTrt.ErrMess);
				// No message loop is running yet, so after this call Main simply returns and the
				// form is never created.
				Application.Exit();
			}
			else
			{
				Application.Run(new ExtractDatim());
			}

			
		}

		private void btnQuitter_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Shared by both search buttons and told apart by Name: btnRechFic1 loads and analyses an
		/// extraction sheet, while any other sender only records the path of a definitive-RSS file.
		/// </summary>
		private void btnRechFic_Click(object sender, System.EventArgs e)
		{
			//empêcher que le choix de statut soit possible une fois qu'au moins l'un des 2 fichiers est importé
				rbtDGF.Enabled=true;
				rbtOQN.Enabled=true;
				//la sélection du fichier à importer rend impossible l'exportation
				btnExportFicEtab.Enabled=false;
				btnExportFicCtl.Enabled=false;
				btnImportFicCtlTAS.Enabled=false;

				// The bar has 7 steps, but some paths call PerformStep more often; ProgressBar
				// stops at Maximum, so the extra calls keep it full.
				pBar.Visible=true;
				pBar.Minimum=0;
				pBar.Maximum=7;
				pBar.Value=0;
				pBar.Step=1;
				pBar.PerformStep();

			Button btn = (Button)sender;
			// "." is the process's current directory, not necessarily the executable folder.
			openFileDialog1.InitialDirectory = ".";
		openFileDialog1.AddExtension = true ;
		openFileDialog1.CheckPathExists = true ;
		openFileDialog1.Filter = "Fichier compressé (*.zip)|*.zip|Tous les fichiers (*.*)|*.*";
		if (btn.Name == "btnRechFic1")
		{
			openFileDialog1.Title = "Importation d\'un fichier de requêtes DATIM";
		}
		else
		{
			openFileDialog1.Title = "Importation d\'un traitement de fichier RSS définitifs";	
		}
		if(DialogResult.OK == openFileDialog1.ShowDialog())
		{
			if(btn.Name == "btnRechFic1")
			{
				//20/08/2009 : j'ajoute ici la mise à zéro du traitement
				oTrt.StockExportOK("0");
				btnRechFic4.Enabled=false;
				btnClrFic4.Enabled=false;
				btnTrtFicReq.Enabled=true;
				pBar.PerformStep();pBar.PerformStep();
				sbTrt.Text = "Importation de la feuille d\'extraction DATIM en cours. Veuillez patienter...";
				
				lblFicDatim.Text = openFileDialog1.FileName;
				pBar.PerformStep();pBar.PerformStep();
					//modif - 26/01/09
				if(!this.oTrt.VerifFeuillExtract(lblFicDatim.Text))
				{
					pBar.PerformStep();pBar.PerformStep();
					AffErr(oTrt.ErrMess,"Importation de la feuille d\'extraction DATIM annulée");
					return;
				}
				pBar.PerformStep();pBar.PerformStep();
				//25/03/2009 : ajout de cette ligne, parce que sinon, il affiche le fichier de RSS produit après la fois précédente où on avait fait un traitement
				//ceci semble éviter le client des plantages alors qu'on a donné une feuille d\'extraction invalide (vide, ou différente de celle du traitement)
				lstRSSCand.Items.Clear();
				pBar.PerformStep();
				lstRSSCand.Items.Clear();
				
				//initialisation d\'un tableau qui table tous les fichiers XML dans wks/zip
				//Récupération de la période de l'extraction.
				if(!System.IO.File.Exists(lblFicDatim.Text))
				{
					AffErr("Vous devez indiquer le fichier correspondant à la feuille d\'extraction DATIM avant de choisir votre traitement.","Importation de la feuille d\'extraction DATIM annulée");
					return;
				}
				// The sheet must leave exactly one XML file in wks\zip; both zero and several
				// files reject the sheet and clear its path.
				string[] FilesInWksZip = System.IO.Directory.GetFiles(this.sPathApplication + "\\wks\\zip","*.xml");
				pBar.PerformStep();
				if(FilesInWksZip.Length!=1)
				{
					AffErr("Feuille d\'extraction invalide (Veuillez en vérifier le contenu).","Importation de la feuille d\'extraction DATIM annulée");
					lblFicDatim.Text="";
					return;
				}
				pBar.PerformStep();
				// tConfig returns FINESS, year and period in that order, or null when the XML
				// cannot be read.
				string[] lReturnConfig = oTrt.tConfig( FilesInWksZip[0]);

				if(lReturnConfig==null)
				{
					AffErr("Feuille d\'extraction inexploitable : " + oTrt.ErrMess,"Importation de la feuille d\'extraction DATIM annulée");
					lblFicDatim.Text="";
					return;
				}
				string FINESS = lReturnConfig[0];
				string ANNEE = lReturnConfig[1];
				string PERIODE = lReturnConfig[2];
					
				sbTrt.Text = "Importation de la feuille d\'extraction DATIM terminée";

				pBar.PerformStep();
				// The status chosen on screen is written to Config before the exe path is looked
				// up, because RecupStatut reads it back from there.
				if(!CopieStatut())
				{
					AffErr("Erreur de recopie du statut de l\'établissement dans la table de configuration","Importation du fichier RSS annulée");
					return;
				}
				sbTrt.Text = "Importation du fichier RSS en cours. Veuillez patienter...";
				//action : récupérer le répertoire généré à l'installation :
				string paramWGENRSA ;
				string[] result;
				// LoadConfig returns a ';'-separated string, or null with ErrMess set on failure;
				// indexes 1 and 2 hold the full executable paths for the two statuses.
				string sConfig = oTrt.LoadConfig();
				if(sConfig == null)
				{
					AffErr(oTrt.ErrMess,"Importation du fichier RSS annulée");
					return;
				}
				result=sConfig.Split(';'); //récupération dans un tableau qui contient la valeur1=path2=adresse,valeur3=nom du fichier txt parametre dll, valeur4=password dll 
			
				//récupération du path correspondant au statut sélectionné
				paramWGENRSA = "";
				string BD_PATH = fi.DirectoryName + System.Configuration.ConfigurationSettings.AppSettings["bd"];
				string sCnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + BD_PATH;
				
				AccesBD accesBD = new AccesBD(sCnxStr); 



				//FICHIER BD ACCESS : dans le répertoire d\'exécution
				int iStatut; iStatut=oTrt.RecupStatut();
				string NomExe=""; //nom de l'executable
					
				// Keeps only the folder part, for example "D:\outils\WGENRSA.exe" becomes
				// "D:\outils"; an entry with no backslash gives LastIndexOf -1, and Substring
				// throws.
				paramWGENRSA = result[iStatut]; //Path dans le fichier Acces par exe AGRAF ou WGENRSA
				paramWGENRSA = paramWGENRSA.Substring(0,paramWGENRSA.LastIndexOf("\\"));//on enleve le nom ex: WGENRSA.exe
				FileInfo fExe; 
				
				// Status 1 looks for WGENRSA.exe and anything else for AGRAF.exe; NomExe also
				// names the Config column updated below (RepGENRSA or RepAGRAF).
				if(iStatut==1) 
				{
					fExe= new FileInfo(paramWGENRSA + "\\WGENRSA.exe") ;//module tirage au sort
					NomExe = "GENRSA";
				}
				else //rbtOQN sélectionné
				{
					fExe= new FileInfo(paramWGENRSA + "\\AGRAF.exe") ;
					NomExe = "AGRAF";

					
				}
				pBar.PerformStep();

				// When the executable is missing the user may point at its folder; cancelling that
				// dialog keeps the Config path and goes on to the sauvegarde check.
				if(!fExe.Exists)
				{
					System.Windows.Forms.MessageBox.Show("L\'application " + NomExe +" ne se trouve pas dans le répertoire par défaut. Veuillez indiquer son emplacement.", "Avertissement", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					folderBrowserDialog1.ShowNewFolderButton=false;
					if(DialogResult.OK==folderBrowserDialog1.ShowDialog())
					{
						// A trailing separator is added so the value stored in Config keeps the
						// same "folder\" shape. It is removed again below before the exe
						// name is appended.
						paramWGENRSA=folderBrowserDialog1.SelectedPath+"\\";
						pBar.PerformStep();


						//mettre à jour le Path GENRSA ou AGRAF dans table Acces Config
						//20/08/2009: correction : on fait une recopie dans la table config.
						if(!accesBD.doREQ_ACT("UPDATE Config SET Rep" + NomExe + " = '" + paramWGENRSA.Replace("'", "''") + "'"))
						{
							AffErr("Erreur de copie dans la table de configuration.","Importation du fichier RSS annulée");
							return;
						}
						paramWGENRSA = paramWGENRSA.Substring(0,paramWGENRSA.LastIndexOf("\\"));//on enleve le séparateur final

						if(iStatut==1) 
						{
							fExe= new FileInfo(paramWGENRSA + "\\WGENRSA.exe") ;//module tirage au sort
							NomExe = "GENRSA";
						}
						else //rbtOQN sélectionné
						{
							fExe= new FileInfo(paramWGENRSA + "\\AGRAF.exe") ;
							NomExe = "AGRAF";
						}
						pBar.PerformStep();
						if(!fExe.Exists)
						{
							AffErr("L\'application " + NomExe +" ne se trouve pas dans ce répertoire","Importation du fichier RSS annulée");
							//ce message affichera le nom de l'application à trouver.
							return;
						}

					}
					else
					{
						pBar.PerformStep();
						pBar.PerformStep();
					}
				}
				else
				{
					pBar.PerformStep();
					pBar.PerformStep();
				}

				

				//Test sur les données de la feuille d\'extraction
				//répertoire outils/sauvegarde
				string FicIntPath = paramWGENRSA + "\\sauvegarde\\";

				// Saved runs are only looked for in the sauvegarde folder under the executable's
				// folder.
				if(!oFct.ExistFolder(FicIntPath))
				{
					AffErr("Le repertoire : " + FicIntPath + " est introuvable","Importation du fichier RSS annulée");
					return;
				}
				// With FINESS "123456789", year "2009" and period "3" the pattern is
				// "123456789.2009.3.*.in.zip", whose prefix is the 17 characters the label code
				// below relies on.
				string sWildCard = FINESS + "." + ANNEE + "." + PERIODE + ".*.in.zip";
				//début d'algo : rechercher sur le wildcard
				string[] sRSSZipInt = System.IO.Directory.GetFiles(FicIntPath, sWildCard);

				// No saved run for this sheet's period means nothing can be selected, so the
				// import stops here and the sheet stays loaded.
				if(sRSSZipInt.Length == 0)
				{
					AffErr("Aucun fichier pour la période correspondant à la feuille d\'extraction n\'a été trouvé","Importation du fichier RSS annulée");
					return;
				}
				System.Windows.Forms.MessageBox.Show("Veuillez choisir le traitement que vous souhaitez utiliser parmi la liste indiquée après avoir vérifié vos paramètres de configuration.");
				for(int j = 0; j < sRSSZipInt.Length; j++)
				{
					string sTrtTmp = Path.GetFileName(sRSSZipInt[j]);
					// The saved file name is expected to follow the pattern
					// FINESS.ANNEE.PERIODE.DDMMYYYYHHMMSS.in.zip, so the date starts at index 17
					// only when the three prefix parts together with their dots take 17
					// characters. A shorter or longer prefix shifts every substring, and a name
					// under 31 characters throws.
					lstRSSCand.Items.Add("Traitement du " + sTrtTmp.Substring(17,2) + "/" + sTrtTmp.Substring(19,2) + "/" + sTrtTmp.Substring(21,4) + " à " + sTrtTmp.Substring(25,2) + ":" + sTrtTmp.Substring(27,2) + ":" + sTrtTmp.Substring(29,2)); 
				}
			}
			else
			{
			    // The definitive-RSS file is only recorded here; it is decompressed and checked in
			    // btnImportFicCtlTAS_Click.
			    if(btn.Name == "btnRechFic4")
			    {
					pBar.PerformStep();pBar.PerformStep();pBar.PerformStep();pBar.PerformStep();
					pBar.PerformStep();pBar.PerformStep();
				    lblFicCtlTAS.Text = openFileDialog1.FileName;
				    btnImportFicCtlTAS.Enabled = true;
				    sbTrt.Text = "Importation du fichier de RSS définitifs terminée";
			    }
			}
		}//choix d\'un fichier pour l'importation RSS
			else
			{
				// Cancelling the file dialog also resets the progress bar and status text through
				// AffErr, leaving any previously loaded path in place.
				AffErr("Importation annulée par l\'utilisateur.","Importation annulée par l\'utilisateur.");
				return;
			}

		}

		private void btnClrFic_Click(object sender, System.EventArgs e)
		{
			Button btn = (Button)sender;
			// Clearing the sheet also empties the run list, because its entries belong to that
			// sheet's FINESS and period.
			if(btn.Name == "btnClrFic1")
			{
				lblFicDatim.Text = "";
				lstRSSCand.Items.Clear();
			}
			if(btn.Name == "btnClrFic2")
			{
				lstRSSCand.Items.Clear();
			}
			if(btn.Name == "btnClrFic4")
			{
				lblFicCtlTAS.Text = "";
			}
			// Any clear re-enables the status choice, which processing disables at its end.
			rbtDGF.Enabled=true;
			rbtOQN.Enabled=true;
		}

		/// <summary>
		/// Creates a new ToolTip on each call that shows the control's current text.
		/// </summary>
		public void InfoBulle(Control Controle)
		{
			ToolTip ToolTip1 = new ToolTip();
			ToolTip1.SetToolTip(Controle, Controle.Text);
		}
		private void txtFicDatim_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			InfoBulle((System.Windows.Forms.Control) sender);
		}

		private void txtFicRSS_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			InfoBulle((System.Windows.Forms.Control) sender);
		}

		private void txtFicTAS_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			InfoBulle((System.Windows.Forms.Control) sender);
		}

		private void btnImportFicCtlTAS_Click(object sender, System.EventArgs e)
		{
			//importation de fichier ctl

			string sFicEch = lblFicCtlTAS.Text;
			//répertoire d\'extraction du fichier zip
			string BD_PATH_ZIP = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["wks"];

			//paramètres de la ZIP sécurisée
			string CleZipSecur = "ZIP-SECURITY-KEY-PLACEHOLDER";
			// "FicDef" gives a base name: VerifImportRSS receives it without an extension and
			// ImportCtlDATIM receives it with ".txt" appended.
			String FicOut = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["FicDef"];
			
			// The wait cursor is set before validation; AffErr resets it on every early return.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;



			if(sFicEch.Trim()=="")
			{
				AffErr("Vous devez sélectionner un fichier à importer","Traitement du fichier de RSS annulé");
				return;
			}
			sbTrt.Text = "Traitement du fichier d\'échantillon du contrôleur en cours ...";
			pBar.Visible=true;
			pBar.Minimum=0;
			pBar.Maximum=3;
			pBar.Value=0;
			pBar.Step=1;
			pBar.PerformStep();

			DllSecur dll = new DllSecur();
			// The secured archive is opened with the key and extracted into the wks folder; a
			// failure message comes from the DllSecur object, not oTrt.
			if(!dll.lance_dllExtract_ficsec(CleZipSecur,sFicEch,BD_PATH_ZIP))
			{	
				pBar.PerformStep();pBar.PerformStep();
				AffErr(dll.ErrMess,"Traitement du fichier de RSS définitifs annulé");
				return;
			}
			
			pBar.PerformStep();
			if(!oTrt.VerifImportRSS(FicOut)) 
			{	
				pBar.PerformStep();
				// This path reports failure itself rather than through AffErr, with an error icon,
				// but restores the cursor and bar the same way.
				MessageBox.Show(oTrt.ErrMess,"Erreur fatale",MessageBoxButtons.OK,MessageBoxIcon.Error);
				sbTrt.Text="Traitement du fichier de RSS annulé";
				this.Cursor = System.Windows.Forms.Cursors.Default;
				pBar.Visible=false;
				return;
			}

			/* Stockage du fichier RSS choisi */
			this.Refresh();
			pBar.PerformStep();
			if(!oTrt.ImportCtlDATIM(FicOut + ".txt")) 
			{
				AffErr(oTrt.ErrMess,"Traitement du fichier de RSS définitifs annulé");
				this.btnExportFicCtl.Enabled=false;
				return;
			}
			this.Refresh();
			pBar.PerformStep();
			sbTrt.Text = "Traitement du fichier de RSS définitifs terminée";
			pBar.Visible=false;
			// Both module B outputs become available only after a successful import.
			this.btnExportFicCtl.Enabled=true;
			this.btnListNumRSS.Enabled=true;
			
			System.Windows.Forms.MessageBox.Show(sbTrt.Text, "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information );

			
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}
		private void btnExportFicEtab_Click(object sender, System.EventArgs e)
		{

			DataTable dtRSSCand = null;
			string DerRep="";
			sbTrt.Text="Exportation du RSS Candidat en cours. Veuillez patienter...";
			pBar.Visible=true;
			pBar.Minimum=0;
			pBar.Maximum=7;
			pBar.Value=0;
			pBar.Step=1;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			pBar.PerformStep();
			// Returns null on failure with ErrMess set; the table is built before the save dialog
			// so a failure is known before anything is written.
			dtRSSCand = oTrt.Recup_RSS_Candidat();
			if (dtRSSCand == null)
			{
				AffErr(oTrt.ErrMess,"Exportation du fichier RSS candidat annulé");
				
				sbTrt.Text="Exportation du fichier RSS candidat annulé";
				return;
			}
			this.Refresh();
			pBar.PerformStep();
			saveFileDialog1.InitialDirectory = "." ;
		saveFileDialog1.Filter = "Fichier compressé (*.zip)|*.zip|Tous les fichiers (*.*)|*.*";
		saveFileDialog1.AddExtension = true ;
		saveFileDialog1.CheckPathExists = true ;
		saveFileDialog1.FileName = "SecRssCand.zip";
		saveFileDialog1.Title = "Enregistrement du fichier candidat au tirage au sort : ";
		if(DialogResult.OK == saveFileDialog1.ShowDialog())
		{
			// The full path is resolved first so that a relative name is also checked against the
			// application folder.
			DerRep = Path.GetDirectoryName(Path.GetFullPath(saveFileDialog1.FileName));
			string fileName = Path.GetFileName(saveFileDialog1.FileName);
	
			pBar.PerformStep();
			// Saving inside the executable folder or any folder whose path starts with it is
			// refused.
			if(!isThePathCorrect(DerRep))
			{
				AffErr("Vous ne pouvez pas enregistrer le fichier dans ce répertoire ou ses sous-répertoires", "Exportation du fichier RSS candidat annulé");
				return;
			}
			pBar.PerformStep();
			
			// Only the name SecRssCand.zip is accepted; any other name is replaced in the same
			// folder after a notice.
			if(fileName != "SecRssCand.zip")
			{
				MessageBox.Show("Ce nom de fichier n\'est pas valide. Le fichier sera enregistré dans " + DerRep + "\\SecRssCand.zip");
				saveFileDialog1.FileName= DerRep + "\\SecRssCand.zip";
			}
			pBar.PerformStep();

			 bool lRech=	oTrt.Export_RSS_Candidat(dtRSSCand, this.saveFileDialog1.FileName); 
			if(!lRech)
			{
				AffErr(oTrt.ErrMess,"Exportation du fichier RSS candidat annulée");
				return;
			}
			this.Refresh();
			
						
			pBar.PerformStep();
			// RAZ clears the sheet and list, then the stored flag "1" makes module B start enabled
			// on later launches.
			this.RAZ();
			oTrt.StockExportOK("1");
			sbTrt.Text = "Exportation du fichier RSS Candidat terminée.";

			
		}
		else
		{
			AffErr("Exportation annulée.","Exportation du fichier RSS candidat annulée");
			return;
		}
		// Reached only after a successful export, since both failure branches return earlier.
		pBar.PerformStep();pBar.PerformStep();pBar.PerformStep();
		System.Windows.Forms.MessageBox.Show("Exportation terminée !", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information );
		this.Cursor = System.Windows.Forms.Cursors.Default;
			//pour éviter le conflit entre les messages, je désactive les boutons suivants :
			rbtDGF.Enabled=true;
			rbtOQN.Enabled=true;
			btnImportFicCtlTAS.Enabled=false;
			btnTrtFicReq.Enabled=false;

		}

		private void btnExportFicCtl_Click(object sender, System.EventArgs e)
		{
			string BD_PATH_RSS = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["wksFicRSS"];
			string CTTmp_LEDDA = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["FicDef"];
			DataTable dtCtl = null;
			string DerRep="";
	
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			sbTrt.Text="Exportation du fichier destiné à l\'outil de contrôle en cours ...";
			pBar.Visible=true;
			pBar.Minimum=0;
			pBar.Maximum=3;
			pBar.Value=0;
			pBar.Step=1;
			pBar.PerformStep();
			// Returns null on failure with ErrMess set; checked before the save dialog is shown.
			dtCtl = oTrt.Recup_Fic_Ctl();
			// 9 is the index of the NUMRSS column of T_CTL, matched against the stay number of the input file.
			int iColNumRSS =9;
			if (dtCtl == null)
			{
				AffErr(oTrt.ErrMess,"Exportation du fichier destiné à l\'outil de contrôle annulée");
				return;
			}
			pBar.PerformStep();
			this.Refresh();
			saveFileDialog1.InitialDirectory = "." ;
		saveFileDialog1.Filter = "Fichier compressé (*.zip)|*.zip|Tous les fichiers (*.*)|*.*";
		saveFileDialog1.AddExtension = true ;
		saveFileDialog1.CheckPathExists = true ;
		saveFileDialog1.FileName = "SecRssCtl.zip";
		saveFileDialog1.Title = "Enregistrement du fichier destiné à l\'outil de gestion de contrôle : ";
		if(DialogResult.OK == saveFileDialog1.ShowDialog())
		{
			DerRep = Path.GetDirectoryName(Path.GetFullPath(saveFileDialog1.FileName));
			string fileName = Path.GetFileName(saveFileDialog1.FileName);
	
			// Same restriction as the candidate export: no target inside the executable folder.
			if(!isThePathCorrect(DerRep))
			{
				AffErr("Vous ne pouvez pas enregistrer le fichier dans ce répertoire ou ses sous-répertoires", "Exportation du fichier destiné à l\'outil de contrôle annulée");
				return;
			}
		
			if(fileName != "SecRssCtl.zip")
			{
				MessageBox.Show("Ce nom de fichier n\'est pas valide. Le fichier sera enregistré dans " + DerRep + "\\SecRssCtl.zip");
				saveFileDialog1.FileName= DerRep + "\\SecRssCtl.zip";
			}

			// Besides the table and target, the call receives the RSS work folder, the NUMRSS
			// column index and the FicDef base path used by the import.
			if(!oTrt.Export_Fic_Ctl(dtCtl, BD_PATH_RSS, this.saveFileDialog1.FileName, iColNumRSS, CTTmp_LEDDA))
			{
				AffErr(oTrt.ErrMess,"Exportation du fichier destiné à l\'outil de contrôle annulée");
				return;
			}
			this.WindowState=FormWindowState.Normal;
			this.Refresh();			
			pBar.PerformStep();
			
			
			this.RAZ();
			oTrt.StockExportOK("1");
			pBar.PerformStep();
			sbTrt.Text = "Exportation du fichier de contrôle terminée.";
			// These buttons are set and then partly overridden below; the net result is that
			// import stays disabled until a new file is chosen through btnRechFic4.
			this.btnImportFicCtlTAS.Enabled=true;
			this.btnRechFic4.Enabled=true;
			this.btnClrFic4.Enabled=true;
			this.lblFicCtlTAS.Text="";
			this.btnExportFicCtl.Enabled=false;
			this.btnListNumRSS.Enabled=false;
			//pour éviter le conflit entre les messages, je désactive les boutons suivants :
			this.btnImportFicCtlTAS.Enabled=false;
			this.btnTrtFicReq.Enabled=false;
			System.Windows.Forms.MessageBox.Show(sbTrt.Text, "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information );
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}
		else
		{
			System.Windows.Forms.MessageBox.Show("Exportation annulée.", "Exportation du fichier destiné à l\'outil de contrôle annulée");
			this.Cursor = System.Windows.Forms.Cursors.Default;
			return;
		}
			

		
		}
		/* RAZ attributs */
		private void RAZ ()
		{
			// The later assignment wins, so Traiter ends enabled while Exporter ends disabled, and
			// module B's file buttons are opened.
			this.pBar.Visible=false;
			this.lstRSSCand.Items.Clear();
			this.lblFicDatim.Text="";
			this.btnTrtFicReq.Enabled=false;
			this.btnExportFicEtab.Enabled=false;
			
			
			this.btnTrtFicReq.Enabled=true;
			this.btnRechFic4.Enabled=true;
			this.btnClrFic4.Enabled=true;

			

	 
	
		}

		public bool isThePathCorrect(string sFilePath)
		{
			// Compares against the executable folder by string prefix, so the check is
			// case-sensitive, and a sibling such as "C:\App2" is also refused when the application
			// is in "C:\App".
			FileInfo pappli = new FileInfo(Application.ExecutablePath);
			string path = pappli.DirectoryName; //initialisation
			if(sFilePath.StartsWith(path))
			{
				//si le chemin de sauvegarde en cours correspond au chemin où se trouve l'application
				return false;
			}
			else
			{
				return true;
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			string dirName = "E:\\tests LEDDA";
			string zipName = dirName + "\\datim_t12006\\fe.xml";
			string nameCreatedZip = dirName + "\\datim_t12006.zip";
			string rep = dirName + "\\datim_t12006";
			this.bEnregistrePanier(zipName, nameCreatedZip, rep);
			System.Windows.Forms.MessageBox.Show("Création terminée");
		}
		/// <summary>
		/// Enregistre le panier au format zip
		/// </summary>
		/// <param name="sFilePath">Répertoire ou nom du fichier à zipper</param>
		/// <param name="sFileOut">Répertoire et nom du zip à créer</param>
		/// <param name="sRepManif">Répertoire de stockage du manifeste temporaire</param>
		/// <returns>true</returns>
		public bool bEnregistrePanier(string sFilePath, string sFileOut, string sRepManif)
		{
			// A manifest for the file is written into sRepManif, zipped together with the file
			// into sFileOut and then deleted; any exception from these calls propagates and true
			// is returned otherwise.
			UtilPOP.GestionZip gzip = new UtilPOP.GestionZip();
			//création du manifeste
			UtilPOP.ControlIntegrite cI = new UtilPOP.ControlIntegrite();
			string[] sFich = new String[2];
			//premier fichier est l'original
			sFich[0] = sFilePath;
			//deuxième fichier est le manifeste
			sFich[1] = sRepManif + "\\manifeste.mnf";
			//on crée le manifeste: on envoie le fichier ainsi que le
			//nom du manifeste complet
			cI.GenereManifeste(sFich[0], sFich[1]);
			gzip.ZipFolder(sFich, sFileOut);
			//suppression du manifeste
			File.Delete(sFich[1]);
			return true;

		}

		private void lblFicDatim_MouseHover(object sender, System.EventArgs e)
		{
			// One ToolTip is shared by both path boxes and owned by components, so it is disposed
			// with the form.
			if (ToolTipTrail == null)
				ToolTipTrail = new ToolTip(components);
			ToolTipTrail.SetToolTip(lblFicDatim,lblFicDatim.Text);
		}

		private void lblFicCtlTAS_MouseHover(object sender, System.EventArgs e)
		{
			if (ToolTipTrail == null)
				ToolTipTrail = new ToolTip(components);
			ToolTipTrail.SetToolTip(lblFicCtlTAS, lblFicCtlTAS.Text);
		}

		public bool CopieStatut()
		{
			string BD_PATH = fi.DirectoryName + System.Configuration.ConfigurationSettings.AppSettings["bd"];
			string sCnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + BD_PATH;
			AccesBD accesBD = new AccesBD(sCnxStr); 
			// Status is stored as text: "1" for ex-DGF, "2" for ex-OQN, or "-1" when neither
			// button is checked.
			int iStatutEtab = -1;
			if (this.rbtDGF.Checked) iStatutEtab = 1;
			else if (this.rbtOQN.Checked) iStatutEtab=2;

			if(!accesBD.doREQ_ACT("UPDATE Config SET StatutEtab = '" + iStatutEtab.ToString() + "'"))
			{
				return false;
			}
			return true;

		}
		public bool VerifStatut()//sélection vs import des 2 fichiers testés
		{
			int i=-1;
			if (this.rbtDGF.Checked) i = 1;
			else if (this.rbtOQN.Checked)i=2;

			// Fails when the on-screen status differs from the one stored by the last import,
			// which btnTrtFicReq_Click treats as a mismatch with the imported files.
			if(i != oTrt.RecupStatut())
			{
				return false;
			}
			return true;
		}
		public bool CopieSP()
		{
			string BD_PATH = fi.DirectoryName + System.Configuration.ConfigurationSettings.AppSettings["bd"];
			string sCnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + BD_PATH;
			AccesBD accesBD = new AccesBD(sCnxStr); 
			int iSP = -1;
			// SP becomes 0, 1 or 2 according to the radio button, or -1 if none is checked. The
			// check in btnTrtFicReq_Click treats anything outside 0..2 as unset only for ex-OQN.
			if (this.rbtindiff.Checked) iSP = 0;
			
			if (this.rbtUM.Checked) iSP = 1;
			else if (this.rbtLitsDedies.Checked)iSP=2;


			if(!accesBD.doREQ_ACT("UPDATE Config SET SP = '" + iSP.ToString() + "'"))
			{
				return false;
			}
			return true;

		}
		public bool VerifSoinsPal()//sélection vs import des 2 fichiers testés
		{
			// Mirrors CopieSP's mapping and compares it with the stored SP value.
			int i=-1;
			if (this.rbtindiff.Checked) i = 0;
			
			if (this.rbtUM.Checked) i = 1;
			else if (this.rbtLitsDedies.Checked)i=2;

			if(i!= oTrt.RecupSP())
			{
				return false;
			}
			return true;
		}
		public bool CopieTrt(string sTrt)
		{	string BD_PATH = fi.DirectoryName + System.Configuration.ConfigurationSettings.AppSettings["bd"];
			string sCnxStr = "provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + BD_PATH;
			AccesBD accesBD = new AccesBD(sCnxStr); 

			// Stores the full path of the chosen saved run; quotes are doubled, and a null
			// argument is concatenated as an empty string.
			if(!accesBD.doREQ_ACT("UPDATE Config SET TrtChoisi = '" + (sTrt == null ? sTrt : sTrt.Replace("'", "''")) + "'"))
			{
				return false;
			}
			return true;
		}
		/* traiter fichier requête */
		private void btnTrtFicReq_Click(object sender, System.EventArgs e)
		{
			//chemin du fichier d\'exportation du fichier zip
			string BD_PATH_ZIP = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["wksFicRSS"];	
			//récupération du chemin d'accès analyse
					string FicIntPath;
					string[] result;
					// The same ';'-separated configuration as in the import step; its entry at the
					// status index gives the executable folder.
					string sConfig = oTrt.LoadConfig();
					if(sConfig == null)
					{
						AffErr(oTrt.ErrMess,"Traitement annulé");
						return;
					}
					result=sConfig.Split(';'); //récupération dans un tableau qui contient la valeur1=path2=adresse,valeur3=nom du fichier txt parametre dll, valeur4=password dll 

					FicIntPath = "";



					//FICHIER BD ACCESS : dans le répertoire d\'exécution
					int iStatut; iStatut=oTrt.RecupStatut();
					// ex-DGF forces the undifferentiated palliative choice so CopieSP stores 0 for
					// that status.
					if(iStatut==1)
					{
						rbtindiff.Checked=true;
					}
					// CopieSP is called before RecupSP, so INIT_SP reflects the
					// current radio selection.
					CopieSP();

			string RSS_def = null;
			StreamReader sr=null;
				System.Boolean SSR = chkSSR.Checked ;
				System.Boolean LS = chkLS.Checked;
				System.Boolean PSY  = chkPSY.Checked;
				int  SUPP_SSR_SPEC  =  1 ;
				// Index 0 ("1: CHU") gives type 1 up to index 4 ("5: HL") giving 5; ex-OQN
				// replaces this with 6 below.
				int TYP_ETAB  = this.cmbTypEtab.SelectedIndex+1 ;

				//soins palliatifs
				int INIT_SP= oTrt.RecupSP();
				if(iStatut==2)
				{
					TYP_ETAB=6;
				}

				
				string[] FilesInWksZip=null, lReturnConfig=null;
		
			pBar.Visible=true;
			pBar.Minimum=0;
			pBar.Maximum=11;
			pBar.Value=0;
			pBar.Step=1;
			sbTrt.Text = "Traitement en cours. Veuillez patienter...";
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// A sheet path is required even though the analysis below reads the XML left in
			// wks\zip.
			if(this.lblFicDatim.Text.Trim()=="")
			{
				AffErr("Veuillez indiquer une feuille d\'extraction avant d\'effectuer ce traitement.","Traitement annulé");
				return;
			}
			//vérification que le statut de l'utilisateur est le même que celui testé dans les 2 fichiers
			if(!this.VerifStatut())

			{
				AffErr("Le statut d\'établissement que vous avez sélectionné ne correspond pas à celui des fichiers importés. Veuillez modifier ce statut ou importer de nouveaux fichiers.","Traitement annulé");
				return;
			
			}
			this.Refresh();
			pBar.PerformStep();			
			//on récupère le répertoire de l'exécutable correspondant au statut

			FicIntPath = result[iStatut].Substring(0,result[iStatut].LastIndexOf("\\")); 
			if(iStatut <1 || iStatut > 2)
			{
				AffErr("Veuillez sélectionner un statut pour l\'établissement traité.","Traitement annulé");
				return;
			}
			// An SP outside 0..2 only blocks processing for ex-OQN; ex-DGF passes with whatever
			// value is stored.
			if(!(INIT_SP>=0 && INIT_SP<=2))
			{
				if(iStatut==2)
				{
					AffErr("Veuillez choisir un état pour les soins palliatifs.","Traitement annulé");
					return;
				}
			}
			//initialisation d\'un tableau qui table tous les fichiers XML dans wks/zip
			//Récupération de la période de l'extraction.
			FilesInWksZip = System.IO.Directory.GetFiles(sPathApplication + "\\wks\\zip","*.xml");
			pBar.PerformStep();
			// The XML is read again from wks\zip here, so it must still be the only file left
			// there from the sheet import.
			if(FilesInWksZip.Length!=1)
			{
				AffErr("Feuille d\'extraction inexistante ou non unique","Traitement annulé");
				return;
			}
			pBar.PerformStep();

			lReturnConfig = oTrt.tConfig(FilesInWksZip[0]);
			if(lReturnConfig == null)
			{
				AffErr("Feuille d\'extraction inexploitable : format incorrect","Traitement annulé");
				return;
			}
			string FINESS = lReturnConfig[0];
			string ANNEE = lReturnConfig[1];
			string PERIODE = lReturnConfig[2];
			// Convert.ToInt32 throws if the sheet gives a non-numeric year or period. tConfig only
			// checks for a null result.
			int iAnnee = System.Convert.ToInt32(ANNEE); //année en int pour tirage au sort
			int iPeriode = System.Convert.ToInt32(PERIODE);



		pBar.PerformStep();
			

			if(this.lstRSSCand.SelectedIndex<0)
			{
				AffErr("Veuillez sélectionner un fichier de RSS.","Traitement annulé");
				return;
			}

			// This rebuilds the date stamp from the list label by removing the text and separators
			// that were added when the list was filled. "Traitement du 05/03/2009 à 14:22:10"
			// becomes "05032009142210", so the text in btnRechFic_Click and the text removed here must stay
			// identical.
			string sDateTrt = lstRSSCand.SelectedItem.ToString().Replace("Traitement du ","").Replace("/","").Replace(" à ","").Replace(":","");
		
			// The name built here must match a file found by the wildcard in btnRechFic_Click, so the
			// prefix values and their order have to be the same as in the import step.
			string sFicTrt = FicIntPath + "\\" + "sauvegarde" + "\\" + FINESS + "." + ANNEE + "." + PERIODE + "." + sDateTrt + ".in.zip";
			
			// Returns the grouped RSS text taken from the chosen saved run, or null with ErrMess
			// set.
			RSS_def = oTrt.RecupRSSGroupe(sFicTrt,iStatut);
			pBar.PerformStep();
			if(RSS_def == null)
			{
				AffErr(oTrt.ErrMess,"Traitement annulé");
				return;
			}
			
			pBar.PerformStep();
			// The chosen run is recorded only after its RSS has been read successfully.
			if(!CopieTrt(sFicTrt))
			{
				AffErr("Erreur de recopie du traitement choisi dans la table de configuration","Traitement annulé");
				return;
			}
			

			pBar.PerformStep();
			this.timer1.Enabled=true;
			// Checks the grouped RSS against the extraction sheet for the current status and SP
			// value.
			if(!oTrt.VerifCoher(RSS_def, FilesInWksZip[0],iStatut,INIT_SP)) 
			{
				AffErr(oTrt.ErrMess,"Traitement annulé");
				return;
			}

			this.timer1.Enabled=false;
			pBar.PerformStep();
			// The false argument is passed through to StockFicInTmp unchanged, and the RSS data is
			// stored under the "wksFicRSS" folder.
			if(!oTrt.StockFicInTmp(RSS_def,BD_PATH_ZIP, false)) 
			{
				AffErr(oTrt.ErrMess,"Traitement annulé");
				return;
			}

			this.Refresh();
			pBar.PerformStep();
			// The sheet is read with the system's default ANSI code page, not UTF-8, before it is
			// handed to tt_DATIM as text.
			sr = new StreamReader(FilesInWksZip[0], Encoding.Default);
			string texte_fichier_DATIM = sr.ReadToEnd(); //texte_fichier_DATIM sauvegarde le contenu de la feuille d'extraction
			sr.Close();
			pBar.PerformStep();
			// Main DATIM processing, given the database, the sheet text, the rsawks.txt work file,
			// the service checkboxes and the numeric year, period and establishment type.
			if(!oTrt.tt_DATIM(this.sCnxStr, this.sPathApplication, texte_fichier_DATIM, sPathApplication + "\\wks\\rsawks.txt", FINESS, SSR, LS, PSY, SUPP_SSR_SPEC, iStatut, iAnnee, iPeriode, TYP_ETAB)) 
			{
					
					AffErr(oTrt.ErrMess,"Traitement annulé");
					return;
			}

			pBar.PerformStep();
			this.Refresh();
			// Export becomes possible only after a full successful run.
			this.btnExportFicEtab.Enabled=true;

			sbTrt.Text = "Traitement terminé";
			System.Windows.Forms.MessageBox.Show("Traitement terminé !", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information );
			pBar.Value=0;
			this.pBar.Visible=false;
			this.Cursor = System.Windows.Forms.Cursors.Default;

			//désactiver les boutons radio DGF, OQN pour éviter les conflits
			rbtDGF.Enabled=false;
			rbtOQN.Enabled=false;

		}


		private void rbtOQN_CheckedChanged(object sender, System.EventArgs e)
		{
			// The palliative-care choices only apply to ex-OQN, so they are enabled exactly while
			// that status is checked.
			if(rbtOQN.Checked)
			{
				this.rbtindiff.Enabled=true;
				this.rbtUM.Enabled=true;
				this.rbtLitsDedies.Enabled=true;
			}
			else
			{
				this.rbtindiff.Enabled=false;
				this.rbtUM.Enabled=false;
				this.rbtLitsDedies.Enabled=false;
			}

		}

		private void rbtDGF_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rbtDGF.Checked)
			{
				this.rbtindiff.Enabled=false;
				this.rbtUM.Enabled=false;
				this.rbtLitsDedies.Enabled=false;
			}
			else
			{
				this.rbtindiff.Enabled=true;
				this.rbtUM.Enabled=true;
				this.rbtLitsDedies.Enabled=true;
			}

		}

		public void AffErr(string ErrMB, string ErrSB)
		{
				// Central error path: shows the detailed message, puts the short one in the status
				// bar and returns cursor and progress bar to idle, so callers can simply return
				// after it.
				System.Windows.Forms.MessageBox.Show(ErrMB, "Avertissement", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				sbTrt.Text = ErrSB;
				this.Cursor = System.Windows.Forms.Cursors.Default;
				pBar.Value=0;
				pBar.Visible=false;
			}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			this.Invalidate();
		}

		private void ExtractDatim_Load(object sender, System.EventArgs e)
		{
            Text = Application.ProductName + " " + Application.ProductVersion.Substring(0, 5) + " (Logiciel d'extraction de données DATIM)";			
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			string sCleZip = "ZIP-SECURITY-KEY-PLACEHOLDER";
			string sPathFicZip = "E:\\Visual Studio Projects\\ExtractDatim\\bin\\outils\\test nactiv 98 99\\secrssdef.zip";
			string sPathFicExtrait = "E:\\Visual Studio Projects\\ExtractDatim\\bin\\outils\\test nactiv 98 99\\rss_def.txt";
			DllSecur dll = new DllSecur();
			dll.lance_dllCreer_ficsec(sCleZip,sPathFicZip,sPathFicExtrait);
			System.Windows.Forms.MessageBox.Show("Terminé");
		}

		private void btnListNumRSS_Click(object sender, System.EventArgs e)
		{
			//création puis affichage de la liste des numéros RSS à contrôler
			String sFicListe = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["wks"] + "Liste_No_RSS_a_controler.txt";

			string BD_PATH_RSS = sPathApplication + System.Configuration.ConfigurationSettings.AppSettings["wksFicRSS"];
			
			DataTable dtCtl = oTrt.Recup_Fic_Ctl_Aff();
	
			// On failure the list is not opened and ErrMess explains why.
			if(!oTrt.Aff_Fic_Ctl(dtCtl, BD_PATH_RSS, sFicListe))
			{	
				AffErr("Impossible de créer la liste des numéros RSS à contrôler : " + oTrt.ErrMess,"Exportation du fichier destiné à l\'outil de contrôle annulée");
				return;
			}
					
			// The text file is opened with its associated program, and WaitForExit blocks the form
			// until that program closes.
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo pInfo = new System.Diagnostics.ProcessStartInfo();
			pInfo.FileName = sFicListe;
			p.StartInfo = pInfo;
			p.Start();
			p.WaitForExit();

		}
    }
}
