/*
 * Backs a modal maintenance notice. ShowDialog wraps a new view model in the view, sets the owner
 * and shows it modally. Close and Ok both end the whole process with exit code 0.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Diagnostics.CodeAnalysis;
using ZalveLix.Models;
using ZalveLix.Views.Main;

namespace ZalveLix.ViewModels.Main
{
    public partial class MaintenanceViewModel : ViewModelBase
    {
		[ObservableProperty]
		private MaintenanceModel maintenance;

        public MaintenanceViewModel(MaintenanceModel model)
        {
            maintenance = model;
        }

		public void Close()
		{
			Ok();
		}

		public void Ok()
		{
			Environment.Exit(0);
		}

		public static bool? ShowDialog(System.Windows.Window owner, MaintenanceModel model)
		{
			return new MaintenanceView(new MaintenanceViewModel(model)) { Owner = owner }.ShowDialog();
		}
	}
}
