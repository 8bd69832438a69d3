/*
 * Shows a tenant's mailboxes in a checked list that a search box narrows, and hands the chosen
 * ones back through public fields. The constructor fills the list once, and every change of the
 * search text refills it through FillList. ItemChecked records each choice in checkedAddresses,
 * keyed by the mailbox's first address, so check marks survive refills and searches that hide a
 * mailbox. blFilling keeps the check changes made during a refill out of that set. OK rebuilds
 * both result lists by walking the full mailbox array in its own order, so strAccountsSelected and
 * strUserName stay paired by index. iButtonPressed is 2 after OK, 1 after Cancel, and stays 0 when
 * the window is closed any other way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Aspose.Email.Clients.Exchange;

namespace QuadeRio
{
    /// <summary>
    /// The mailbox picker of the admin sign-in: every mailbox of the tenant with its name and
    /// address, narrowed by the search box, chosen with check boxes. OK sets iButtonPressed to 2
    /// and fills strAccountsSelected (addresses) and strUserName (names), paired by index.
    /// </summary>
    public class SearchMails : Form
    {
        public string strMessageBoxCaption = String.Empty;
        public int iListViewSelectedIndex = -1;
        public int iButtonPressed = 0;
        public List<string> strAccountsSelected = new List<string>();
        public List<string> strUserName = new List<string>();

        private ExchangeMailbox[] mailboxes;
        private HashSet<string> checkedAddresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// True while FillList rebuilds the items, so the Checked values it restores do not add to
        /// or remove from checkedAddresses.
        /// </summary>
        private bool blFilling = false;

        private Label labelSearch;
        private TextBox textBoxSearch;
        private ListView listViewMailboxes;
        private CheckBox checkBoxSelectAll;
        private Button buttonOK;
        private Button buttonCancel;

        public SearchMails(ExchangeMailbox[] mailboxes, int index, bool target)
        {
            // A null array becomes an empty one, so FillList and OK loop over nothing instead of
            // throwing.
            this.mailboxes = mailboxes ?? new ExchangeMailbox[0];
            iListViewSelectedIndex = index;
            InitializeComponent();
            Text = target ? "Select Target Mailboxes" : "Select Mailboxes";
            FillList();
        }

        private void InitializeComponent()
        {
            labelSearch = new Label();
            textBoxSearch = new TextBox();
            listViewMailboxes = new ListView();
            checkBoxSelectAll = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            labelSearch.Location = new Point(12, 15);
            labelSearch.Size = new Size(60, 20);
            labelSearch.Text = "Search :";

            textBoxSearch.Name = "textBoxSearch";
            textBoxSearch.Location = new Point(75, 12);
            textBoxSearch.Size = new Size(385, 20);
            textBoxSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxSearch.TextChanged += new EventHandler(textBoxSearch_TextChanged);

            listViewMailboxes.Name = "listViewMailboxes";
            listViewMailboxes.Location = new Point(12, 42);
            listViewMailboxes.Size = new Size(448, 260);
            listViewMailboxes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewMailboxes.View = View.Details;
            listViewMailboxes.CheckBoxes = true;
            listViewMailboxes.FullRowSelect = true;
            listViewMailboxes.Columns.Add("Name", 170);
            listViewMailboxes.Columns.Add("Email Address", 250);
            listViewMailboxes.ItemChecked += new ItemCheckedEventHandler(listViewMailboxes_ItemChecked);

            checkBoxSelectAll.Name = "checkBoxSelectAll";
            checkBoxSelectAll.Location = new Point(12, 312);
            checkBoxSelectAll.Size = new Size(120, 24);
            checkBoxSelectAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBoxSelectAll.Text = "Select All";
            checkBoxSelectAll.Click += new EventHandler(checkBoxSelectAll_Click);

            buttonOK.Name = "buttonOK";
            buttonOK.Location = new Point(304, 312);
            buttonOK.Size = new Size(75, 25);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);

            buttonCancel.Name = "buttonCancel";
            buttonCancel.Location = new Point(385, 312);
            buttonCancel.Size = new Size(75, 25);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += new EventHandler(buttonCancel_Click);

            ClientSize = new Size(472, 349);
            Controls.AddRange(new Control[] { labelSearch, textBoxSearch, listViewMailboxes, checkBoxSelectAll, buttonOK, buttonCancel });
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ResumeLayout(false);
            PerformLayout();
        }

        private static string GetAddress(ExchangeMailbox mailbox)
        {
            // A mailbox with no addresses gives the empty string. It shows a blank address column
            // and never matches a non-empty search.
            return mailbox.EmailAddresses.Count > 0 ? mailbox.EmailAddresses[0].Address : String.Empty;
        }

        /// <summary>
        /// Lists the mailboxes whose name or address contains the search text, keeping the
        /// check marks of every mailbox, shown or not.
        /// </summary>
        private void FillList()
        {
            string strSearch = textBoxSearch.Text.Trim();
            blFilling = true;
            listViewMailboxes.BeginUpdate();
            listViewMailboxes.Items.Clear();
            foreach (ExchangeMailbox mailbox in mailboxes)
            {
                string strAddress = GetAddress(mailbox);
                string strName = mailbox.DisplayName ?? String.Empty;
                if (strSearch.Length > 0 && strName.IndexOf(strSearch, StringComparison.OrdinalIgnoreCase) < 0 && strAddress.IndexOf(strSearch, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                ListViewItem item = new ListViewItem(new string[] { strName, strAddress });
                item.Tag = strAddress;
                item.Checked = checkedAddresses.Contains(strAddress);
                listViewMailboxes.Items.Add(item);
            }
            listViewMailboxes.EndUpdate();
            blFilling = false;
        }

        private void textBoxSearch_TextChanged(object sender, EventArgs e)
        {
            FillList();
        }

        private void listViewMailboxes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (blFilling)
                return;
            if (e.Item.Checked)
                checkedAddresses.Add((string)e.Item.Tag);
            else
                checkedAddresses.Remove((string)e.Item.Tag);
        }

        /// <summary>
        /// Checks, or unchecks, every mailbox that the search shows.
        /// </summary>
        private void checkBoxSelectAll_Click(object sender, EventArgs e)
        {
            // Each Checked change raises ItemChecked, which updates checkedAddresses. Mailboxes
            // hidden by the search keep their marks.
            foreach (ListViewItem item in listViewMailboxes.Items)
                item.Checked = checkBoxSelectAll.Checked;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            strAccountsSelected.Clear();
            strUserName.Clear();
            // The loop walks the mailbox array rather than the list view, so checked mailboxes
            // that the current search hides are still included.
            foreach (ExchangeMailbox mailbox in mailboxes)
            {
                string strAddress = GetAddress(mailbox);
                if (checkedAddresses.Contains(strAddress))
                {
                    strAccountsSelected.Add(strAddress);
                    strUserName.Add(mailbox.DisplayName);
                }
            }
            // With nothing checked the dialog stays open and iButtonPressed keeps its value.
            if (strAccountsSelected.Count == 0)
            {
                MessageBox.Show("Please select at least one mailbox.", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            iButtonPressed = 2;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            iButtonPressed = 1;
            Close();
        }
    }
}
