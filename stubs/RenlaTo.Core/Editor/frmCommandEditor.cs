// Stand-in for the RenlaTo engine: the form that shows one command's inputs for editing.
using System;
using System.Drawing;
using System.Windows.Forms;
using RenlaTo.Core.Command;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Core.Editor
{
    /// <summary>
    /// Shows a command's rendered controls top to bottom. The inputs write the command's properties as
    /// they are edited. Headless: construct it and call LoadCommand(); no Application.Run is needed.
    /// </summary>
    public class frmCommandEditor : Form, IfrmCommandEditor
    {
        private readonly Button _okButton;
        private bool _loaded;

        public ScriptCommand SelectedCommand { get; }
        public ICommandControls CommandControls { get; }

        /// <summary>Holds the rendered controls, in order. It is put on the form only when the form loads,
        /// so before that each control's Visible is its own setting (e.g. after SwapControls).</summary>
        public FlowLayoutPanel InputPanel { get; }

        public frmCommandEditor(ScriptCommand command, ICommandControls commandControls = null)
        {
            SelectedCommand = command ?? throw new ArgumentNullException(nameof(command));
            CommandControls = commandControls ?? new CommandControls();

            Text = command.SelectionName;
            ClientSize = new Size(460, 520);
            InputPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(8)
            };
            _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // DialogResult ends only a modal form; shown with Application.Run, OK must close it itself.
            _okButton.Click += (sender, e) => { if (!Modal) Close(); };
            AcceptButton = _okButton;
        }

        /// <summary>Renders the command, lays its controls out, sets HasRendered and calls Shown(); runs once.</summary>
        public void LoadCommand()
        {
            if (_loaded)
                return;
            _loaded = true;

            SelectedCommand.ClearRenderedControls();
            SelectedCommand.Render(this, CommandControls);
            InputPanel.Controls.AddRange(SelectedCommand.RenderedControls.ToArray());
            SelectedCommand.HasRendered = true;
            SelectedCommand.Shown();
        }

        protected override void OnLoad(EventArgs e)
        {
            LoadCommand();
            // The fill panel goes first so the docked button keeps its place at the bottom.
            Controls.Add(InputPanel);
            Controls.Add(_okButton);
            base.OnLoad(e);
        }
    }
}
