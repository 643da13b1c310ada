/*
 * Holds a description either as plain text or as a stored rich file. IsNotEmpty checks only the
 * field that matches IsRichDescription, and an empty StorageURL string still counts as present.
 */
using Newtonsoft.Json;
using System;

namespace SchoolApp.Shared.Helpers
{
    public class DescriptionFileStorageModel
    {
        public bool IsRichDescription { get; set; }
        public string Description { get; set; }
        public FileStorageModel FileStorageModel { get; set; }
        public bool IsNotEmpty()
        {
            if (IsRichDescription)
                return FileStorageModel?.StorageURL != null;
            else
                return !String.IsNullOrEmpty(Description);
        }
    }
}
