/*
 * Hosts the shell navigation. Its menu handler navigates to the LoginPage route using an absolute
 * route path.
 */
using System;
using LordaTro.ViewModels;
using LordaTro.Views;
using Xamarin.Forms;

namespace LordaTro {
    public partial class AppShell : Xamarin.Forms.Shell {
        public AppShell() {
            InitializeComponent();
        }

        async void OnMenuItemClicked(object sender, EventArgs e) {

            await Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
