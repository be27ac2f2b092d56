using System.ComponentModel;
using System.Windows.Forms;

namespace LoadDVD
{
    public class Bulk_Import : Form
    {
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        internal System.Windows.Forms.Button cancel;
        internal ProgressBar progressBar1;
        internal System.Windows.Forms.Button start;
        internal CheckBox clearlinks;
        private BackgroundWorker importworker = new BackgroundWorker();
        private System.ComponentModel.IContainer components = null;

        public Bulk_Import()
        {
            InitializeComponent();
            cancel.Tag = "running";
            start.Tag = "pending";
        }

        internal void Bulk_Import_Load(object sender, System.EventArgs e)
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            cancel.Tag = "cancel";
            start.Tag = "cancelled";
        }
        private void start_Click(object sender, System.EventArgs e)
        {
            start.Tag = "started";
            start.Visible = false;
            cancel.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cancel = new System.Windows.Forms.Button();
            this.start = new System.Windows.Forms.Button();
            this.clearlinks = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(3, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(673, 22);
            this.progressBar1.TabIndex = 0;
            // 
            // cancel
            // 
            this.cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancel.Location = new System.Drawing.Point(286, 40);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 30);
            this.cancel.TabIndex = 1;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.button1_Click);
            // 
            // start
            // 
            this.start.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.start.Location = new System.Drawing.Point(367, 40);
            this.start.Name = "start";
            this.start.Size = new System.Drawing.Size(75, 30);
            this.start.TabIndex = 2;
            this.start.Text = "Start";
            this.start.UseVisualStyleBackColor = true;
            this.start.Visible = false;
            this.start.Click += new System.EventHandler(this.start_Click);
            // 
            // clearlinks
            // 
            this.clearlinks.AutoSize = true;
            this.clearlinks.Location = new System.Drawing.Point(146, 48);
            this.clearlinks.Name = "clearlinks";
            this.clearlinks.Size = new System.Drawing.Size(134, 17);
            this.clearlinks.TabIndex = 3;
            this.clearlinks.Text = "Clear Existing My Links";
            this.clearlinks.UseVisualStyleBackColor = true;
            this.clearlinks.Visible = false;
            // 
            // Bulk_Import
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(680, 72);
            this.Controls.Add(this.clearlinks);
            this.Controls.Add(this.start);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.progressBar1);
            this.MaximumSize = new System.Drawing.Size(1000, 111);
            this.MinimumSize = new System.Drawing.Size(287, 111);
            this.Name = "Bulk_Import";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bulk Import of Media Info";
            this.Load += new System.EventHandler(this.Bulk_Import_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
