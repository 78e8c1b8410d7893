/*
 * Drives a single FTDI USB device from a Windows Forms test window through the FTD2XX_NET wrapper.
 * The form keeps one FTDI object, created in the constructor. Each handler calls one wrapper
 * method, stores its status in the shared ftStat field, and shows either success or "Fehler!" in a
 * text box or message box. Controls unlock in stages: opening device 0 enables the baud rate and
 * pin direction controls, and switching all pins to output enables the slider, whose value is
 * written to the device as one byte. Closing the form closes the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FTD2XX_NET;

namespace FTDI_245BM
{
    public class FTDI_Test : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button but_ModSuche;
        private System.Windows.Forms.TextBox tB_ModCount;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button but_Open;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tB_ModStatus;
        private System.Windows.Forms.ComboBox cB_BaudRate;
        private System.Windows.Forms.Button but_SetBaudRate;
        private System.Windows.Forms.TextBox tB_BaudRate;
        private System.Windows.Forms.Button but_SetOUT;
        private System.Windows.Forms.Button but_SetIN;
        private System.Windows.Forms.TrackBar tBar_Out;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The one device handle used by every handler; it exists from construction but only refers
        /// to a device after but_Open_Click succeeds.
        /// </summary>
        private FTDI myMOD;
        /// <summary>
        /// Every handler overwrites this with the status of its own wrapper call, so it only
        /// reflects the most recent action.
        /// </summary>
        private FTDI.FT_STATUS ftStat;
        /// <summary>
        /// Filled by GetNumberOfDevices through its ref parameter.
        /// </summary>
        private uint iModCount;

        public FTDI_Test()
        {
            InitializeComponent();
            myMOD = new FTDI();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTDI_Test));
            this.but_ModSuche = new System.Windows.Forms.Button();
            this.tB_ModCount = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.but_Open = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tB_ModStatus = new System.Windows.Forms.TextBox();
            this.cB_BaudRate = new System.Windows.Forms.ComboBox();
            this.but_SetBaudRate = new System.Windows.Forms.Button();
            this.tB_BaudRate = new System.Windows.Forms.TextBox();
            this.but_SetOUT = new System.Windows.Forms.Button();
            this.but_SetIN = new System.Windows.Forms.Button();
            this.tBar_Out = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.tBar_Out)).BeginInit();
            this.SuspendLayout();
            // 
            // but_ModSuche
            // 
            this.but_ModSuche.Location = new System.Drawing.Point(12, 12);
            this.but_ModSuche.Name = "but_ModSuche";
            this.but_ModSuche.Size = new System.Drawing.Size(107, 23);
            this.but_ModSuche.TabIndex = 0;
            this.but_ModSuche.Text = "Module suchen";
            this.but_ModSuche.UseVisualStyleBackColor = true;
            this.but_ModSuche.Click += new System.EventHandler(this.but_ModSuche_Click);
            // 
            // tB_ModCount
            // 
            this.tB_ModCount.Location = new System.Drawing.Point(237, 15);
            this.tB_ModCount.Name = "tB_ModCount";
            this.tB_ModCount.Size = new System.Drawing.Size(60, 20);
            this.tB_ModCount.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(130, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Gefundene Module:";
            // 
            // but_Open
            // 
            this.but_Open.Location = new System.Drawing.Point(12, 41);
            this.but_Open.Name = "but_Open";
            this.but_Open.Size = new System.Drawing.Size(107, 23);
            this.but_Open.TabIndex = 3;
            this.but_Open.Text = "Modul öffnen";
            this.but_Open.UseVisualStyleBackColor = true;
            this.but_Open.Click += new System.EventHandler(this.but_Open_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(130, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Status des Moduls:";
            // 
            // tB_ModStatus
            // 
            this.tB_ModStatus.Location = new System.Drawing.Point(237, 43);
            this.tB_ModStatus.Name = "tB_ModStatus";
            this.tB_ModStatus.Size = new System.Drawing.Size(60, 20);
            this.tB_ModStatus.TabIndex = 5;
            // 
            // cB_BaudRate
            // 
            this.cB_BaudRate.Enabled = false;
            this.cB_BaudRate.FormattingEnabled = true;
            this.cB_BaudRate.Items.AddRange(new object[] {
            "300",
            "600",
            "1200",
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.cB_BaudRate.Location = new System.Drawing.Point(133, 72);
            this.cB_BaudRate.Name = "cB_BaudRate";
            this.cB_BaudRate.Size = new System.Drawing.Size(79, 21);
            this.cB_BaudRate.TabIndex = 6;
            this.cB_BaudRate.TextChanged += new System.EventHandler(this.cB_BaudRate_TextChanged);
            // 
            // but_SetBaudRate
            // 
            this.but_SetBaudRate.Enabled = false;
            this.but_SetBaudRate.Location = new System.Drawing.Point(12, 70);
            this.but_SetBaudRate.Name = "but_SetBaudRate";
            this.but_SetBaudRate.Size = new System.Drawing.Size(107, 23);
            this.but_SetBaudRate.TabIndex = 7;
            this.but_SetBaudRate.Text = "Setze Baudrate";
            this.but_SetBaudRate.UseVisualStyleBackColor = true;
            this.but_SetBaudRate.Click += new System.EventHandler(this.but_SetBaudRate_Click);
            // 
            // tB_BaudRate
            // 
            this.tB_BaudRate.Location = new System.Drawing.Point(237, 73);
            this.tB_BaudRate.Name = "tB_BaudRate";
            this.tB_BaudRate.Size = new System.Drawing.Size(60, 20);
            this.tB_BaudRate.TabIndex = 8;
            // 
            // but_SetOUT
            // 
            this.but_SetOUT.Enabled = false;
            this.but_SetOUT.Location = new System.Drawing.Point(12, 112);
            this.but_SetOUT.Name = "but_SetOUT";
            this.but_SetOUT.Size = new System.Drawing.Size(122, 23);
            this.but_SetOUT.TabIndex = 18;
            this.but_SetOUT.Text = "D0-D7 als Ausgänge";
            this.but_SetOUT.UseVisualStyleBackColor = true;
            this.but_SetOUT.Click += new System.EventHandler(this.but_SetOUT_Click);
            // 
            // but_SetIN
            // 
            this.but_SetIN.Enabled = false;
            this.but_SetIN.Location = new System.Drawing.Point(175, 112);
            this.but_SetIN.Name = "but_SetIN";
            this.but_SetIN.Size = new System.Drawing.Size(122, 23);
            this.but_SetIN.TabIndex = 19;
            this.but_SetIN.Text = "D0-D7 als Eingänge";
            this.but_SetIN.UseVisualStyleBackColor = true;
            this.but_SetIN.Click += new System.EventHandler(this.but_SetIN_Click);
            // 
            // tBar_Out
            // 
            this.tBar_Out.Enabled = false;
            this.tBar_Out.Location = new System.Drawing.Point(12, 152);
            this.tBar_Out.Maximum = 255;
            this.tBar_Out.Name = "tBar_Out";
            this.tBar_Out.Size = new System.Drawing.Size(285, 45);
            this.tBar_Out.TabIndex = 20;
            this.tBar_Out.TickFrequency = 10;
            this.tBar_Out.Scroll += new System.EventHandler(this.tBar_Out_Scroll);
            // 
            // FTDI_Test
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 207);
            this.Controls.Add(this.tBar_Out);
            this.Controls.Add(this.but_SetIN);
            this.Controls.Add(this.but_SetOUT);
            this.Controls.Add(this.tB_BaudRate);
            this.Controls.Add(this.but_SetBaudRate);
            this.Controls.Add(this.cB_BaudRate);
            this.Controls.Add(this.tB_ModStatus);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.but_Open);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tB_ModCount);
            this.Controls.Add(this.but_ModSuche);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FTDI_Test";
            this.Text = "USBMOD-Testprogramm Velradex Systemelektronik";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FTDI_Test_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.tBar_Out)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void but_ModSuche_Click(object sender, EventArgs e)
        {
            // Counting devices needs no open device, so this works before and after
            // but_Open_Click.
            ftStat = myMOD.GetNumberOfDevices(ref iModCount);
            if (ftStat == FTDI.FT_STATUS.FT_OK)
            {
                this.tB_ModCount.Text = iModCount.ToString();
            }
            else
            {
                this.tB_ModCount.Text = "Fehler!";
            }
        }

        private void FTDI_Test_FormClosed(object sender, FormClosedEventArgs e)
        {
            myMOD.Close();
        }

        private void but_Open_Click(object sender, EventArgs e)
        {
            // Index 0 is always used, so with several devices attached only the first enumerated
            // one is opened. On success the Open button is disabled, which prevents a second open
            // of the same device.
            ftStat = myMOD.OpenByIndex(0);
            if (ftStat == FTDI.FT_STATUS.FT_OK)
            {
                this.tB_ModStatus.Text = "geöffnet";
                but_Open.Enabled = false;
                cB_BaudRate.Enabled = true;
                but_SetIN.Enabled = true;
                but_SetOUT.Enabled = true;
            }
            else
            {
                this.tB_ModStatus.Text = "Fehler!";
            }
        }

        private void but_SetBaudRate_Click(object sender, EventArgs e)
        {
            UInt32 us_BaudVal;
            string s_Sel_Baud = cB_BaudRate.Text;
            // The box also accepts free typing: an empty or non-numeric text is shown as an error.
            if (!UInt32.TryParse(s_Sel_Baud, out us_BaudVal))
            {
                this.tB_BaudRate.Text = "Fehler!";
                return;
            }

            ftStat = myMOD.SetBaudRate(us_BaudVal);
            if (ftStat == FTDI.FT_STATUS.FT_OK)
            {
                this.tB_BaudRate.Text = s_Sel_Baud;
                // The button stays disabled until cB_BaudRate_TextChanged re-enables it on the
                // next change of the selection or typed text.
                this.but_SetBaudRate.Enabled = false;
            }
            else
            {
                this.tB_BaudRate.Text = "Fehler!";
            }
        }

        private void cB_BaudRate_TextChanged(object sender, EventArgs e)
        {
            this.but_SetBaudRate.Enabled = true;
        }

        private void but_SetOUT_Click(object sender, EventArgs e)
        {
            // Mask 0xFF makes all eight pins outputs, and mode 0x01 selects asynchronous bit-bang
            // in the D2XX API. In that mode each byte written appears directly on the pins.
            ftStat = myMOD.SetBitMode(0xFF, 0x01);
            if (ftStat == FTDI.FT_STATUS.FT_OK)
            {
                MessageBox.Show("Alle Pins auf Ausgang");
                tBar_Out.Enabled = true;
            }
            else
            {
                MessageBox.Show("Fehler beim Aufruf von SetBitMode");
            }
        }

        private void but_SetIN_Click(object sender, EventArgs e)
        {
            // Mask 0x00 turns all pins into inputs in the same mode, so the slider is disabled
            // because writes would no longer drive the pins.
            ftStat = myMOD.SetBitMode(0x00, 0x01);
            if (ftStat == FTDI.FT_STATUS.FT_OK)
            {
                MessageBox.Show("Alle Pins auf Eingang");
                tBar_Out.Enabled = false;
            }
            else
            {
                MessageBox.Show("Fehler beim Aufruf von SetBitMode");
            }
        }

        private void tBar_Out_Scroll(object sender, EventArgs e)
        {
            byte[] outBuffer;
            uint bytesWritten = 0;

            int numBytesToWrite = 1;
            outBuffer = new byte[1];
            // The slider runs from the default minimum 0 to Maximum 255, so Convert.ToByte cannot
            // overflow. For example, value 5 (binary 101) drives D0 and D2 high.
            outBuffer[0] = Convert.ToByte(this.tBar_Out.Value);
            ftStat = myMOD.Write(outBuffer, numBytesToWrite, ref bytesWritten);

        }

    }
}
