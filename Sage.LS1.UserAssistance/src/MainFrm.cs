using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Sage.LS1.UserAssistanceUI;
using System.IO;
using Sage.Configuration;

namespace Sage.LS1.UserAssistance
{
    [CLSCompliant(true)]
    public class MainFrm : Form
    {
        /// <summary>
        /// Reads the config file
        /// </summary>
        private UserAssistanceConfigFileReader _configFileReader = null;
        private const string DOCELEMENT = "<UserAssistance></UserAssistance>";
        private const string ROOT_NODE = "UserAssistance";
        private const string PANEVIEW = "Views";
        private const string VIEW = "View";

        private const string VIEWNAME = "Name";
        private const string LOCATIONX = " " + "LocationX";
        private const string LOCATIONY = " " + "LocationY";
        private const string FORMHEIGHT = "Height";
        private const string FORMWIDTH = "Width";
        AssistancePaneAttributes ConfigUserAssistProp;
        private string sConfigFileName = string.Empty;
        string ViewName = string.Empty; 
        string sAppshellInstanceId = string.Empty;
        public MainFrm(string []arg)
        {
            //  arg[0] = AppshellID
            // arg[0] is the instance id. It must be set before InitializeComponent, which passes
            // it to the help control's constructor.
            sAppshellInstanceId = arg[0]; 
            InitializeComponent();
            //loading the file from the Schema location
            if (LoadFile())
            {
                //Read the content from the xml file and create the treeview
                ReadFromXml();
            }
            // Runs after the schema has been read, because LoadConfigFile replaces both
            // _configFileReader and sConfigFileName with the settings file.
            SetFormProperties();

            // Two arguments open a help topic and three open search results. More than three take
            // the last branch, which reads arg[1] and arg[2]; the instance id alone opens no page.
            if (arg.Length == 2)
            {
                userAssistCtrl.SetHelpTopicPage(arg[1],null); 
            }
            else if (arg.Length == 3)
            {
                userAssistCtrl.SetHelpResults(arg[1],arg[2]);
            }
            else if (arg.Length > 3)
            {
                userAssistCtrl.SetHelpTopicPage(arg[1], arg[2]); 
            }
        }
        /// <summary>
        /// Sets the required props to the Form
        /// </summary>
        private void SetFormProperties()
        {
            if (LoadConfigFile() == true)
            {
                ReadFile();
            }
            // Without a settings entry the designer size and position stay.
            if (ConfigUserAssistProp == null)
                return;
            int iHeight = Convert.ToInt32(ConfigUserAssistProp.FormHeight);
            int iWidth = Convert.ToInt32(ConfigUserAssistProp.FormWidth);
            Point p = new Point();
            p.X = Convert.ToInt32(ConfigUserAssistProp.LocationX);
            p.Y = Convert.ToInt32(ConfigUserAssistProp.LocationY);
            this.StartPosition = FormStartPosition.Manual;
            this.Location = p;
            // ClientSize excludes the border and title bar, as does the size saved on close. This
            // replaces the designer size of 400 by 782.
            this.ClientSize = new Size(iWidth, iHeight);
        }

        /// <summary>
        /// Load the config file, returns false if fails to load the file
        /// </summary>
        /// <returns></returns>
        private bool LoadConfigFile()
        {
            sConfigFileName = Sage.Configuration.LibraryManager.SharedConfigLocation + "\\Common Desktop\\Version 2.0\\User Assistance\\UAConfig.xml";
            if (File.Exists(sConfigFileName) == true)
            {
                _configFileReader = new UserAssistanceConfigFileReader(sConfigFileName);
                return true;
            }
            MessageBox.Show(Strings.ConfigFileNotFound , Strings.SageHelp,
                         MessageBoxButtons.OK, MessageBoxIcon.Error); 
            return false;
        }

        
        /// <summary>
        /// Reads the contents of the config file
        /// </summary>
        private void ReadFile()
        {
            AssistancePaneAtrributesCollection objViewsList = _configFileReader.GetPropertyCollection(true);
            int iCount = objViewsList.Count;
            // Each pass overwrites ConfigUserAssistProp, so only the last entry of the collection
            // is kept.
            for (int iindex = 0; iindex < iCount; iindex++)
            {
                ConfigUserAssistProp = objViewsList[iindex];
            }
        }
        /// <summary>
        /// Method to load the schema starter file from the location
        /// </summary>
        /// <returns></returns>
        private bool LoadFile()
        {
            // Shares sConfigFileName and _configFileReader with LoadConfigFile, so whichever ran
            // last decides the file used.
            sConfigFileName = Sage.Configuration.LibraryManager.SharedConfigLocation + "\\Common Desktop\\Version 2.0\\User Assistance\\UASchemaStarter.xml";
            if (File.Exists(sConfigFileName) == true)
            {
                _configFileReader = new UserAssistanceConfigFileReader(sConfigFileName);
                return true;
            }
            MessageBox.Show(Strings.ConfigFileNotFound, Strings.SageHelp, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        /// <summary>
        /// Build the tree from the xml
        /// </summary>
        public void ReadFromXml()
        {
            AssistancePaneAtrributesCollection objViewsList = _configFileReader.GetPropertyCollection(false);

            int iCount = objViewsList.Count;
            // Docking windows are prepared before any pane is added.
            this.userAssistCtrl.IntializeDockingWindows(this);
            for (int iindex = 0; iindex < iCount; iindex++)
            {
                this.userAssistCtrl.AddControl(objViewsList[iindex]);
            }
            // Registered only after every pane from the schema has been added.
            this.userAssistCtrl.RegisterSearchListEvent(); 
        }

        /// <summary>
        /// Load event on Form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormLoad(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Save the Attributes of the Height , Width Before Exiting Form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormClose(object sender, EventArgs e)
        {
            //Loads Current Config File
            LoadConfigFile();

            // LoadConfigFile is called first so that sConfigFileName names UAConfig.xml rather
            // than the schema file. The size and position are written to that path.
            Size oSize = this.ClientSize;
            _configFileReader.SaveConfigFileAttribute(oSize.Height, oSize.Width, this.Location.X, this.Location.Y, sConfigFileName, userAssistCtrl.sSearchAppName);
        }

        private void OnFormClick(object sender, EventArgs e)
        {
        }

        private UserAssistanceControl userAssistCtrl;
        private ImageList ilDocking;
        private System.ComponentModel.IContainer components;

        protected override void  Dispose(bool disposing)
        {
            if (disposing && components != null)
            { 
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrm));
            this.ilDocking = new System.Windows.Forms.ImageList(this.components);
            this.userAssistCtrl = new Sage.LS1.UserAssistanceUI.UserAssistanceControl(this.components, this.sAppshellInstanceId);
            this.SuspendLayout();
            // 
            // ilDocking
            // 
            this.ilDocking.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilDocking.ImageStream")));
            this.ilDocking.TransparentColor = System.Drawing.Color.Transparent;
            this.ilDocking.Images.SetKeyName(0, "");
            this.ilDocking.Images.SetKeyName(1, "");
            this.ilDocking.Images.SetKeyName(2, "");
            this.ilDocking.Images.SetKeyName(3, "");
            this.ilDocking.Images.SetKeyName(4, "");
            this.ilDocking.Images.SetKeyName(5, "");
            this.ilDocking.Images.SetKeyName(6, "");
            this.ilDocking.Images.SetKeyName(7, "");
            // 
            // userAssistCtrl
            // 
            this.userAssistCtrl.ApplicationTitle = "";
            this.userAssistCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userAssistCtrl.Location = new System.Drawing.Point(0, 0);
            this.userAssistCtrl.Name = "userAssistCtrl";
            this.userAssistCtrl.Size = new System.Drawing.Size(743, 462);
            this.userAssistCtrl.TabIndex = 0;
            // 
            // MainFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 782);
            this.Controls.Add(this.userAssistCtrl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainFrm";
            this.Text = Strings.SageHelp;
            this.MaximizeBox = true;
            this.Click += new EventHandler(OnFormClick);
            this.Load += new EventHandler(OnFormLoad);
            this.FormClosing += new FormClosingEventHandler(OnFormClose);
            this.ResumeLayout(false);
        }
    }
}
