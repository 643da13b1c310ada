/*
 * Builds the video editor page by loading its markup-declared controls through
 * InitializeComponent.
 */
#nullable disable

namespace SchoolApp.Base.Page.Editors;
 public partial class VideoEditorPage
 {
     public VideoEditorPage()
     {
         InitializeComponent();
     }
 }
