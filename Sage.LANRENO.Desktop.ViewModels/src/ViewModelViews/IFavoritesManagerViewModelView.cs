/*
 * Declares the dialogs a favorites manager view model calls: notices, errors, confirmations, name
 * prompts for groups and tasks, a task-entry prompt and group pickers. Group prompts and task
 * entry take a caller-supplied validator that maps input text to a three-part result, and every
 * name prompt also receives a maximum length.
 */
using System;
using System.Collections.Generic;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModelViews
{
    public interface IFavoritesManagerViewModelView
    {
        void SendMessage(string message);

        void SendError(string errorMessage);

        string AddGroup(string defaultValue, int maxlength, Func<string, Tuple<bool,string,string>> validator);

        string CopyGroup(string defaultValue, int maxlength, Func<string, Tuple<bool, string, string>> validator);

        string RenameGroup(string currentValue, int maxlength, Func<string, Tuple<bool, string, string>> validator);

        string RenameTask(string currentValue, int maxlength);

        bool ConfirmMessage(string message, string title);

        Tuple<bool, AddedTask> AddTask(string groupName, Func<string, Tuple<bool, string, string>> webValidator, int maxUrlLength, int maxDescriptionLength);

        string MoveToGroup(IList<string> groups, string current);

        string CopyToGroup(IList<string> groups, string current);
    }
}
