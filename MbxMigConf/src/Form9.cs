/*
 * Modal dialog that shows a domain and batch name as labels and collects one text value. Its
 * button copies the text into toBeAdd, sets an OK result and closes, so callers read toBeAdd only
 * after ShowDialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;
using SIDCloner;
using SIDCloner.Helper;


namespace MbxMigConf
{/// <summary>Dialog that asks for a value to add for a domain and batch</summary>
	public class Form9 : Form
	{
		RegistryValues originalValues;

		/// <summary>The value you want to add</summary>
		public string toBeAdd;

		private IContainer components;
		private Button btnAdd;
		private Label lblDomainVal;
		private Label lblDomain;
		private TextBox txtToBeAdd;
		private Label lblToBeAdd;
		private Label lblBatchName;
		private Label lblBatchNameVal;

		public Form9(string nameDomain, RegistryValues regValues, string nameBatch)
		{
			// Must run first, since the labels assigned below are created here.
			InitializeComponent();
			lblDomainVal.Text = nameDomain;
			originalValues = regValues;
			lblBatchNameVal.Text = nameBatch;
		}

		/// <summary>handle click event of button Ok</summary>
		/// <param name="e"/>
		/// <param name="o"/>
		private void btnAdd_Click(object e, EventArgs o)
		{
			toBeAdd = txtToBeAdd.Text;
			// Sets the value that ShowDialog returns to the caller.
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never creates components, so it stays null here.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			btnAdd = new Button();
			lblDomainVal = new Label();
			lblDomain = new Label();
			txtToBeAdd = new TextBox();
			lblToBeAdd = new Label();
			lblBatchName = new Label();
			lblBatchNameVal = new Label();
			SuspendLayout();
			// 
			// btnAdd
			// 
			btnAdd.Location = new Point(387, 91);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new Size(123, 23);
			btnAdd.TabIndex = 2;
			btnAdd.Text = "btnAdd";
			btnAdd.UseVisualStyleBackColor = true;
			btnAdd.Click += new EventHandler(btnAdd_Click);
			// 
			// lblDomainVal
			// 
			lblDomainVal.AutoSize = true;
			lblDomainVal.Location = new Point(145, 21);
			lblDomainVal.Name = "lblDomainVal";
			lblDomainVal.Size = new Size(64, 13);
			lblDomainVal.TabIndex = 0;
			lblDomainVal.Text = "-";
			// 
			// lblDomain
			// 
			lblDomain.AutoSize = true;
			lblDomain.Location = new Point(21, 21);
			lblDomain.Name = "lblDomain";
			lblDomain.Size = new Size(98, 13);
			lblDomain.TabIndex = 0;
			lblDomain.Text = "Domain:";
			// 
			// txtToBeAdd
			// 
			txtToBeAdd.Location = new Point(145, 65);
			txtToBeAdd.Name = "txtToBeAdd";
			txtToBeAdd.Size = new Size(365, 20);
			txtToBeAdd.TabIndex = 1;
			// 
			// lblToBeAdd
			// 
			lblToBeAdd.AutoSize = true;
			lblToBeAdd.Location = new Point(21, 69);
			lblToBeAdd.Name = "lblToBeAdd";
			lblToBeAdd.Size = new Size(83, 13);
			lblToBeAdd.TabIndex = 0;
			lblToBeAdd.Text = "Value to add:";
			// 
			// lblBatchName
			// 
			lblBatchName.AutoSize = true;
			lblBatchName.Location = new Point(21, 45);
			lblBatchName.Name = "lblBatchName";
			lblBatchName.Size = new Size(72, 13);
			lblBatchName.TabIndex = 0;
			lblBatchName.Text = "Batch name:";
			// 
			// lblBatchNameVal
			// 
			lblBatchNameVal.AutoSize = true;
			lblBatchNameVal.Location = new Point(145, 45);
			lblBatchNameVal.Name = "lblBatchNameVal";
			lblBatchNameVal.Size = new Size(64, 13);
			lblBatchNameVal.TabIndex = 0;
			lblBatchNameVal.Text = "-";
			// 
			// Form9
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(534, 120);
			Controls.Add(lblBatchNameVal);
			Controls.Add(txtToBeAdd);
			Controls.Add(lblToBeAdd);
			Controls.Add(lblBatchName);
			Controls.Add(btnAdd);
			Controls.Add(lblDomainVal);
			Controls.Add(lblDomain);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "Form9";
			Text = "Add value";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
