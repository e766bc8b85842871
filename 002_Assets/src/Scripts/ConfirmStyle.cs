/*
 * These global aliases let every file use ConfirmStyle and XiaoChanStyle without naming their
 * namespace.
 */
global using ConfirmStyle = DataClass.DialogStyle.ConfirmStyle;
global using XiaoChanStyle = DataClass.DialogStyle.XiaoChanStyle;

namespace DataClass.DialogStyle
{
    public enum ConfirmStyle
    {
        Yes,
        YesNo,
        NoButton,
    }

    public enum XiaoChanStyle
    {
        normal,
        naughty,
        auto,
    }
}
