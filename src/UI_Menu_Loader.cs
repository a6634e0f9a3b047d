/*
 * A panel type that adds nothing to the shared panel base.
 */
using FenleLio.UI;

public class UI_Menu_Loader : UI_PanelBase
{
}
