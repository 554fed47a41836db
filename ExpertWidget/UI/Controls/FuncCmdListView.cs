/*
 * Gives each function-command row an accessible name for screen readers. It finds the command's
 * position in the shared FunctionCommands collection and binds the row container's
 * AutomationProperties.Name to the narrator's text at that same index.
 */
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using ExpertWidget.UI.Utilities;
using ExpertWidget.Models;


namespace ExpertWidget.UI.Controls
{
    public class FuncCmdListView : ListView
    {
        /// <summary>
        /// Called for each row as its container is realized or reused, so the binding is set again
        /// whenever a container is recycled.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // https://stackoverflow.com/questions/34861978/accessing-item-properties-in-prepareforitem-on-gridview-or-listview
            base.PrepareContainerForItemOverride(element, item);

            var container = element as FrameworkElement;
            var funcCmd = item as FunctionCommand;
            if (funcCmd != null)
            {
                // The index comes from the view model's collection, not from this list's own
                // items. NarratorViewModel builds FuncCmdNarrationContents from that same
                // singleton collection in the same order. A result of -1 leaves the row with no
                // bound name.
                int idx = ViewModelLocatorHelper.GetViewModelLocator().FunctionCommandManager.FunctionCommands.IndexOf(funcCmd);
                if (idx >= 0)
                {
                    // Follow to modify List[FuncCmdNarrationContents] in NarratorViewModel.cs.
                    var narrationContents = string.Format("FuncCmdNarrationContents[{0}]", idx);
                    var narratorbinding = new Binding
                    {
                        Path = new PropertyPath(narrationContents),
                        Source = ViewModelLocatorHelper.GetViewModelLocator().Narrator,
                    };

                    container.SetBinding(AutomationProperties.NameProperty, narratorbinding);
                }
            }
        }
    }
}
