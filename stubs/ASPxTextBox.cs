// Stand-in for DevExpress's commercial ASPxTextBox control, which no package registry serves.
// The page declares two of them and calls no member of their own, so a plain TextBox serves.
namespace DevExpress.Web.ASPxEditors
{
    /// <summary>
    /// Lacks DevExpress's own members, such as NullText and ClientInstanceName.
    /// </summary>
    public class ASPxTextBox : System.Web.UI.WebControls.TextBox
    {
    }
}
