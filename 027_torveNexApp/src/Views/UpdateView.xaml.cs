using System.Windows;

namespace torveNex.App.Views;

public partial class UpdateView : Window
{
    public UpdateView()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Closes only this window.
        this.Close();
    }
}
