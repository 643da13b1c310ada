/*
 * Reusable MAUI content view whose layout is defined in XAML.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Views.Student;

public partial class FeesGridView : ContentView
{
    public FeesGridView()
    {
        // Builds the XAML-declared elements; run this before using named elements.
        InitializeComponent();
    }
}
