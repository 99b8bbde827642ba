/*
 * Polls port 0x379 every 250 ms through the imported Input reader and keeps a clock label current
 * on each tick. When the value read goes from 0x7E to 0x3E, a row with a timestamp is appended to
 * Movimientos.csv and deteccion.wav is played. The estado flag carries that sequence between
 * ticks. The button opens the same CSV.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;


namespace Registro_de_movimiento_LPT_01
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form2());
        }
    }

    public class Form2 : Form
    {
        DateTime hora;
        System.Media.SoundPlayer puerta;

        int puerto;
        /// <summary>
        /// Set to true only after a 0x7E read and cleared after each logged detection, so one row
        /// is written per 0x7E-to-0x3E change instead of one on every tick that stays at 0x3E.
        /// </summary>
        bool estado = false;

        private Button btnArchivo;
        private Label lblHora;
        private Label label1;
        private Timer timer1;
        private IContainer components = null;

        public Form2()
        {
            InitializeComponent();
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            hora = DateTime.Now;
            lblHora.Text = hora.ToString("HH:mm:ss");
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            hora = DateTime.Now;
            lblHora.Text = hora.ToString("HH:mm:ss");

            // The char result is widened to int for the hex comparisons below.
            puerto = ControlPort.Input(0x379);

            if (estado == true && puerto == 0x3E)
            {
                try
                {
                    // Append creates the file if it is missing. The relative name resolves against
                    // the current working directory.
                    FileStream fs = new FileStream("Movimientos.csv", FileMode.Append, FileAccess.Write, FileShare.Write);
                    StreamWriter sw = new StreamWriter(fs);

                    // Date and time come from the same hora value shown on the clock, so the row
                    // matches the display.
                    sw.WriteLine("PIR 1," + hora.ToString("dd/MM/yy") + "," + hora.ToString("HH:mm:ss"));

                    sw.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: " + ex.Message);
                }
                // This runs outside the try, so the sound plays even when the write failed.
                puerta = new System.Media.SoundPlayer("deteccion.wav");
                puerta.Play();
                estado = false;
            }

            if (estado == false && puerto == 0x7E)
                estado = true;
        }

        private void btnArchivo_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same relative path that timer1_Tick writes to.
                System.Diagnostics.Process.Start("Movimientos.csv");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
        }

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
            components = new Container();
            btnArchivo = new Button();
            lblHora = new Label();
            label1 = new Label();
            timer1 = new Timer(components);
            SuspendLayout();

            btnArchivo.BackColor = Color.DarkGreen;
            btnArchivo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnArchivo.ForeColor = Color.White;
            btnArchivo.Location = new Point(26, 104);
            btnArchivo.Name = "btnArchivo";
            btnArchivo.Size = new Size(224, 36);
            btnArchivo.TabIndex = 5;
            btnArchivo.Text = "Abrir archivo de registros";
            btnArchivo.UseVisualStyleBackColor = false;
            btnArchivo.Click += new EventHandler(btnArchivo_Click);

            lblHora.AutoSize = true;
            lblHora.BackColor = Color.Black;
            lblHora.Font = new Font("DigifaceWide", 24f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHora.ForeColor = Color.Red;
            lblHora.Location = new Point(47, 50);
            lblHora.Name = "lblHora";
            lblHora.Size = new Size(183, 39);
            lblHora.TabIndex = 4;
            lblHora.Text = "00:00:00";

            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            label1.Location = new Point(12, 14);
            label1.Name = "label1";
            label1.Size = new Size(269, 20);
            label1.TabIndex = 3;
            label1.Text = "Registro de sensor de presencia";

            timer1.Enabled = true;
            timer1.Interval = 250;
            timer1.Tick += new EventHandler(timer1_Tick);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.LightSkyBlue;
            ClientSize = new Size(292, 159);
            Controls.Add(btnArchivo);
            Controls.Add(lblHora);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "Form2";
            Text = "Movimiento LPT";
            Load += new EventHandler(Form2_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        private class ControlPort
        {
            [DllImport("inpout32.dll", EntryPoint = "Inp32")]
            public static extern char Input(int adress);

            public ControlPort()
            {
            }
        }
    }
}
