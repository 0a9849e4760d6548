/*
 * Chooses the data template for a DeclarationAuditStatePresenter from its StateType: Ok uses
 * DescriptionTemplate, Exception uses ExceptionTemplate and SyncHeader uses SyncHeaderTemplate.
 * The three templates are supplied through settable properties, and any other item or state type
 * falls back to the base selector.
 */
using System.Windows.Controls;
using Broker.DeclarationSyncAudit.Models;
using BrokerDataClasses.DeclarationSyncAudit.Enums;

namespace Broker.DeclarationSyncAudit;

public class DeclarationAuditStateTemplateSelector : DataTemplateSelector
{
	public System.Windows.DataTemplate DescriptionTemplate { get; set; }

	public System.Windows.DataTemplate ExceptionTemplate { get; set; }

	public System.Windows.DataTemplate SyncHeaderTemplate { get; set; }

	public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
	{
		if (item is DeclarationAuditStatePresenter declarationAuditStatePresenter)
		{
			switch (declarationAuditStatePresenter.StateType)
			{
			case DeclarationAuditStateType.Ok:
				return DescriptionTemplate;
			case DeclarationAuditStateType.Exception:
				return ExceptionTemplate;
			case DeclarationAuditStateType.SyncHeader:
				return SyncHeaderTemplate;
			}
		}
		// The base DataTemplateSelector returns null, so an unmatched item gets no template from
		// this selector.
		return base.SelectTemplate(item, container);
	}
}
