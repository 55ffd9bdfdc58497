/*
 * Describes one menu entry by its name and command, or a separator. A new entry is named Menu Item
 * and runs RelayCommand.DoNothingCommand.
 */
namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
	using System.Windows.Input;
	using MvvmInfrastructure.Commands;
	using Sage.LANRENO.Desktop.ViewModels.Properties;

	public sealed class FavoritesManagerMenuViewModel
	{
		public FavoritesManagerMenuViewModel()
		{
			this.Name = "Menu Item";
			this.Command = RelayCommand.DoNothingCommand;
			this.IsSeparator = false;
		}
	
		public string Name { get; set; }
		
		public ICommand Command { get; set; }

		public bool IsSeparator { get; set; }
	}
}
