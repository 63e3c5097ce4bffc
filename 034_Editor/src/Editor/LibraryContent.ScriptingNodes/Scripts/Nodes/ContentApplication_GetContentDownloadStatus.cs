/*
 * Script action node that queries the download state of content by key. A single call to
 * ContentApplication.GetContentDownloadStatus fills three values through out parameters: whether
 * the content is downloaded, whether it is downloading, and the download progress. Each value is
 * copied to its own output port before the node completes.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Get Content Download Status", "Get download status of content with key.")]
	internal sealed class ContentApplicationCallGetContentDownloadStatus : ScriptAction
	{
		/* Member variables. */

		[ScriptPort("contentKey", "The content key.")]private InputPort<string> contentKey = new InputPort<string>();
		[ScriptPort("downloaded", "True if content is downloaded.")]private OutputPort<bool> downloaded = new OutputPort<bool>();
		[ScriptPort("downloading", "True if content is being downloaded.")]private OutputPort<bool> downloading = new OutputPort<bool>();
		[ScriptPort("progress", "Progress of content download if it is being downloaded, otherwise zero.")]private OutputPort<float> progress = new OutputPort<float>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            string key = contentKey.GetValue();
            
            // These starting values are overwritten, because C# requires GetContentDownloadStatus
            // to assign every out argument before it returns.
            bool downloadedV = false;
            bool downloadingV = false;
            float progressV = 0f;

            // One call fills all three values, so they come from the same status query rather than
            // from separate reads.
            ContentApplication.GetContentDownloadStatus(key, out downloadedV, out downloadingV, out progressV);

            // All three outputs are written before SetAsDone. Per the port description, progress
            // is zero when no download is running.
            downloaded.Value = downloadedV;
            downloading.Value = downloadingV;
            progress.Value = progressV;

            SetAsDone();
		}
	}
}
