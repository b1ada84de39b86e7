// Stand-in for the RenlaTo SDK: the command editor form a command renders its inputs into.
using RenlaTo.Core.Command;

namespace RenlaTo.Core.Interfaces
{
    public interface IfrmCommandEditor
    {
        /// <summary>The command being edited.</summary>
        ScriptCommand SelectedCommand { get; }
    }
}
