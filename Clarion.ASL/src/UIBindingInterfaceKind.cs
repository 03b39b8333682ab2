/*
 * Classifies a binding by the interface it is compatible with; UINetBinding.UIKind returns these
 * and falls back to UI_Unknown.
 */
using System;

namespace Clarion.ASL
{
	[Serializable]
	public enum UIBindingInterfaceKind
	{
		UI_Unknown,
		UI_NetBinding,
		UI_AutomationControlManager,
		UI_NetDialogService,
		UI_DialogManager,
		UI_ViewContentManager,
		UI_AppMainWindowControl,
		UI_TemplateRegistryControl,
		UI_ApplicationOptionsControl,
		UI_EditModuleControl,
		UI_EditProcedureControl
	}
}
