using System.Drawing;
using System.Windows.Forms;

namespace DSpace1
{
  /// <summary>
  /// Disk IDs per drive. Rows 1 to 26 belong to DSdata.DriveLetters[i]; rows from 28 up hold the
  /// known disks that [Drives] keeps between starts.
  /// </summary>
  internal class IDFormClass : Form
  {
    internal DSdata.FormRtPos RtPos;
    internal DataGridView IDGridView;

    // first row of the known disks, as SaveSections and LoadSections use it
    internal const int firstKnownRow = 28;
    private const char sep = '|';

    internal IDFormClass(bool showForm)
    {
      // As in SettingsFormClass, visibility is set before the controls are built.
      Visible = showForm;
      InitializeComponent();
      for (int i = 0; i < firstKnownRow; i++)
      {
        IDGridView.Rows.Add();
        IDGridView.Rows[i].Visible = false;
      }
    }

    /// <summary>
    /// Fills drive row i from DSdata and shows it; a disk ID that no known-disk row holds yet is
    /// added there.
    /// </summary>
    internal void SetIDrow(int i)
    {
      if (!DSdata.NoOK(i))
        return;
      string id = DSdata.DiskIDs[i];
      string desc = DSdata.Descriptions[i].ToString();
      SetCells(i, DSdata.DriveLetters[i], DSdata.DiskLabels[i], id, desc);
      if (id.Length == 0)
        return;
      int j = firstKnownRow;
      while (j < IDGridView.RowCount && !id.Equals(IDGridView.Rows[j].Cells[2].Value))
        j++;
      if (j == IDGridView.RowCount)
        IDGridView.Rows.Add();
      SetCells(j, DSdata.DriveLetters[i], DSdata.DiskLabels[i], id, desc);
    }

    /// <summary>
    /// One row as one INI line, cells joined by '|'; an empty row gives "".
    /// </summary>
    internal string GetIDrowString(int j)
    {
      string[] cells = new string[IDGridView.ColumnCount];
      bool empty = true;
      for (int c = 0; c < cells.Length; c++)
      {
        object v = IDGridView.Rows[j].Cells[c].Value;
        cells[c] = (v == null) ? "" : v.ToString();
        empty &= cells[c].Length == 0;
      }
      return empty ? "" : string.Join(sep.ToString(), cells);
    }

    /// <summary>
    /// Reads a line written by GetIDrowString into the row, adding rows until it exists.
    /// </summary>
    internal void SetIDrowFromString(string s, int row)
    {
      while (IDGridView.RowCount <= row)
        IDGridView.Rows.Add();
      string[] cells = s.Split(sep);
      for (int c = 0; c < IDGridView.ColumnCount; c++)
        IDGridView.Rows[row].Cells[c].Value = (c < cells.Length) ? cells[c] : "";
    }

    private void SetCells(int row, string drive, string label, string id, string desc)
    {
      DataGridViewRow r = IDGridView.Rows[row];
      r.Cells[0].Value = drive;
      r.Cells[1].Value = label;
      r.Cells[2].Value = id;
      r.Cells[3].Value = desc;
      r.Visible = true;
    }

    private void InitializeComponent()
    {
      IDGridView = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)IDGridView).BeginInit();
      SuspendLayout();

      // IDGridView
      IDGridView.AllowUserToAddRows = false;
      IDGridView.AllowUserToDeleteRows = false;
      IDGridView.AllowUserToResizeRows = false;
      IDGridView.BackgroundColor = Color.LightGray;
      IDGridView.ColumnCount = 4;
      IDGridView.Columns[0].HeaderText = "Drive";
      IDGridView.Columns[0].Width = 40;
      IDGridView.Columns[1].HeaderText = "Label";
      IDGridView.Columns[1].Width = 80;
      IDGridView.Columns[2].HeaderText = "ID";
      IDGridView.Columns[2].Width = 80;
      IDGridView.Columns[3].HeaderText = "Description";
      IDGridView.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      IDGridView.Dock = DockStyle.Fill;
      IDGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
      IDGridView.MultiSelect = false;
      IDGridView.Name = "IDGridView";
      IDGridView.ReadOnly = true;
      IDGridView.RowHeadersVisible = false;
      IDGridView.ScrollBars = ScrollBars.Vertical;

      // IDFormClass
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = Color.LightGray;
      ClientSize = new Size(398, 240);
      ControlBox = false;
      Controls.Add(IDGridView);
      FormBorderStyle = FormBorderStyle.Fixed3D;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "IDForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      ((System.ComponentModel.ISupportInitialize)IDGridView).EndInit();
      ResumeLayout(false);
    }
  }
}
