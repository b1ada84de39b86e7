// Stand-in for the RenlaTo SDK: the kinds of helper the command editor can offer beside an input.
namespace RenlaTo.Core.Enums
{
    public enum UIHelperType
    {
        VariableHelper,
        FileSelectionHelper,
        FolderSelectionHelper
    }
}
