/*
 * Describes one uploaded file record read from JSON, with each snake_case key mapped onto a
 * property. The three read-only properties at the end are recomputed from Revisions on every read,
 * so they always match the array's current contents. Each of them treats a null array and an empty
 * array the same way.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AlreLix.Model
{
	public class File
	{
		[JsonProperty("content_type")]
		public string ContentType { get; set; }

		[JsonProperty("current_revision")]
		public long CurrentRevision { get; set; }

		[JsonProperty("file_name")]
		public string FileName { get; set; }

		[JsonProperty("is_converted")]
		public bool IsConverted { get; set; }

		[JsonProperty("model_id")]
		public long ModelId { get; set; }

		[JsonProperty("project_id")]
		public long ProjectId { get; set; }

		[JsonProperty("revisions")]
		public Revision[] Revisions { get; set; }

		[JsonProperty("upload_date")]
		public DateTimeOffset UploadDate { get; set; }

		[JsonProperty("user_id")]
		public long UserId { get; set; }

		[JsonProperty("version_count")]
		public long VersionCount { get; set; }

		/// <summary>
		/// Expects a top-level JSON array, where each element becomes one File.
		/// </summary>
		public static File[] FromJson(string json) => JsonConvert.DeserializeObject<File[]>(json);

		public override string ToString()
		{
			return FileName;
		}

        public ObservableCollection<Revision> RevisionsCollection
        {
            get
            {
                // A null or empty array yields null rather than an empty collection, so a bound list
                // gets no items source.
                if (Revisions != null && Revisions.Length > 0)
                {
					// Puts the highest VersionNumber first, so versions 1, 3, 2 come out as 3, 2,
					// 1. Every read builds a new collection, so edits to it never reach Revisions.
					IEnumerable<Revision> sortedList = Revisions.OrderByDescending(s => s.VersionNumber);
					return new ObservableCollection<Revision>(sortedList.ToArray());
				}
                else
                {
					return null;
				}
			}
        }

		public int? RevisionsNum
		{
			get
			{
				// No revisions gives null rather than 0.
				if (Revisions != null && Revisions.Length > 0)
				{
					return Revisions.Length;
				}
				else
				{
					return null;
				}
			}
		}

		public bool RevisionVisible
		{
			get
			{
				// True exactly when RevisionsNum is non-null.
				if (Revisions != null && Revisions.Length > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
}
