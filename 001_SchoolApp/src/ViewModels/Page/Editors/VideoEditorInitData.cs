/*
 * Passes the owner ID, header text, starting videos, storage file type and a callback that
 * receives the edited list to the video editor.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Models;
using SchoolApp.Base.Page;
using Syncfusion.Maui.Popup;
using SchoolApp.Shared.Helpers;
namespace SchoolApp.ViewModels.Page.Editors;

public class VideoEditorInitData
{
    public int ID { get; set; }

    public string HeaderText { get; set; }

    public List<ExtendedFileStorageModel> Videos { get; set; }

    public StoreFileType StoreFileType { get; set; }

    public Action<List<ExtendedFileStorageModel>> ApplyAction { get; set; }
}
