using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;

namespace LibraryContent.Database {
	#region Content Database Data Structures

	/// <summary>
	/// Storage container for the different structures in a database file.
	/// </summary>
	[Serializable]
	internal struct DataContainer {
		
		[SerializedProperty("asset_file")]
		public AssetFile[] assetFiles;
		
		[SerializedProperty("asset_file_version")]
		public AssetFileVersion[] assetFileVersions;
		
		[SerializedProperty("content")]
		public Content[] contents;
		
		[SerializedProperty("learning_path")]
		public LearningPath[] learningPaths;
		
		[SerializedProperty("course")]
		public Course[] courses;
		
		[SerializedProperty("subject")]
		public Subject[] subjects;
		
		[SerializedProperty("resource_asset")]
		public ResourceAsset[] resourceAssets;
	}
	
	/// <summary>
	/// Contains the metadata for a single content asset.
	/// </summary>
	[Serializable]
	public sealed class Content {
		
		#region Instance Members (Database Properties)
		
		[SerializedProperty("content_mid")]
		private int id = 0;
		
		[SerializedProperty("learning_path_mid")]
		private int parentLearningPathID = 0;
		
		[SerializedProperty("node_index")]
		private int nodeIndex = 0;
		
		[SerializedProperty("index_in_node")]
		private int indexInNode = 0;
		
		[SerializedProperty("name")]
		private string name = null;
		
		[SerializedProperty("media_type")]
		private MediaType mediaType = MediaType.Song;
		
		[SerializedProperty("media_subtype")]
		private int mediaSubType = 0;
		
		[SerializedProperty("icon_file_id")]
		private int iconFileID = 0;

		[SerializedProperty("asset_file_mid_list")]
		private int[] assetFileIDs = null;

		[SerializedProperty("parameters")]
		private ContentParameter[] parameters = null;
		
		#endregion
		
		#region Instance Members (Internal References)
		
		[NonSerialized]
		private ContentDatabase database = null;

		[NonSerialized]
		private LearningPath parent = null;
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets the content ID.
		/// </summary>
		public int ID {
			
			get { return id; }
		}
		
		/// <summary>
		/// Gets the content ID for the parent learning path.
		/// </summary>
		public int ParentLearningPathID {
			
			get { return parentLearningPathID; }
		}
		
		/// <summary>
		/// Gets the parent learning path for this content.
		/// </summary>
        public LearningPath Parent {

            get { return parent; }
        }

		/// <summary>
		/// Gets the node index of this content.
		/// </summary>
        public int NodeIndex {

            get { return nodeIndex; }
        }
		
		/// <summary>
		/// Gets the order index of this content within its node.
		/// </summary>
        public int IndexInNode {

            get { return indexInNode; }
        }

		/// <summary>
		/// Gets the name of this content.
		/// </summary>
		public string Name {
			
			get { return name; }
		}
		
		/// <summary>
		/// Gets the name of this type of content.
		/// </summary>
		public string TypeName {
			
			get { return GetContentName(this); }
		}

		/// <summary>
		/// Gets the media type of this content.
		/// </summary>
		public MediaType MediaType {
			
			get { return mediaType; }
		}
		
		/// <summary>
		/// Gets the media sub-type of this content.
		/// </summary>
		public int MediaSubType {
			
			get { return mediaSubType; }
		}
		
		/// <summary>
		/// Gets the activity media sub-type of this content.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">This content is not an activity.</exception>
		public ActivityMediaSubType ActivityMediaSubType {
			
			get {
				
				if(mediaType != MediaType.Activity){
					throw new InvalidOperationException("The media type is not an activity.");
				}

				return (ActivityMediaSubType)mediaSubType;
			}
		}

		/// <summary>
		/// Gets the asset file ID used for the icon for this content.
		/// </summary>
		/// <remarks>
		/// This ID may be zero if no icon is assigned for this content. Use <see cref="GetIconFile"/> to
		/// get the icon file.
		/// </remarks>
		public int IconFileID {
			
			get { return iconFileID; }
		}
		
		/// <summary>
		/// Determines if this content has an icon or not.
		/// </summary>
		public bool HasIcon {

			get { return iconFileID != 0; }
		}

		/// <summary>
		/// Gets the array of content asset file IDs.
		/// </summary>
		public int[] AssetFileIDs {
			
			get { return assetFileIDs; }
		}

		/// <summary>
		/// Gets the parameters defined for this content.
		/// </summary>
		public ContentParameter[] Parameters {
			
			get { return parameters; }
		}

		#endregion
		
		#region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Content"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="learningPathID">The learning path identifier.</param>
        /// <param name="nodeIndex">Index of the node (starting from 0).</param>
        /// <param name="indexInNode">The index of this piece of content in the node.</param>
        /// <param name="name">The name.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <param name="mediaSubType">Type of the media sub.</param>
        /// <param name="iconFileID">The icon file identifier.</param>
        /// <param name="assetFileIDs">The asset file identifiers.</param>
        /// <param name="parameters">The startup parameters for this content.</param>

        internal Content(int id, int learningPathID, int nodeIndex, int indexInNode, string name,
            MediaType mediaType, int mediaSubType, int iconFileID, int[] assetFileIDs, ContentParameter[] parameters) {

            this.id = id;
            this.parentLearningPathID = learningPathID;
            this.nodeIndex = nodeIndex;
            this.indexInNode = indexInNode;
            this.name = name;
            this.mediaType = mediaType;
            this.mediaSubType = mediaSubType;
            this.iconFileID = iconFileID;
            this.assetFileIDs = assetFileIDs;
            this.parameters = parameters;
        }
		
		/// <summary>
		/// Gets the content name for the specified content instance.
		/// </summary>
		/// <param name="content">The content instance.</param>
        private static string GetContentName(Content content) {
		
			MediaType mediaType = content.MediaType;
			
			switch(mediaType){
				
				#region Activities
				
				case MediaType.Activity:
					var activityType = content.ActivityMediaSubType;
				
					switch(activityType){
						
						#region Common Activities
						
						case ActivityMediaSubType.Build:
							return "Build";
						
						case ActivityMediaSubType.Counting:
							return "Counting";

						case ActivityMediaSubType.DotToDot:
							return "Connect";
						
						case ActivityMediaSubType.FillPaint:
							return "Fill Paint";
						
						case ActivityMediaSubType.Fusebox:
							return "Fusebox";
						
						case ActivityMediaSubType.Introduce:
							return "Introduce";
						
						case ActivityMediaSubType.Memory:
							return "Memory";
						
						case ActivityMediaSubType.Puzzle:
							return "Puzzle";

						case ActivityMediaSubType.Record:
							return "Record";
						
						case ActivityMediaSubType.Sorting:
							return "Sorting";

						case ActivityMediaSubType.Spelling:
							return "Spelling";

						case ActivityMediaSubType.Trace:
							return "Tracing";
						
						case ActivityMediaSubType.WhatIsThis:
							return "What Is This?";
						
						case ActivityMediaSubType.WhatPicture:
							return "What Picture?";
						
						#endregion

						default:
							return MakeDisplayName(activityType.ToString());
					}
				
				#endregion
				
				#region Songs
				
				case MediaType.Song:
					return "Song";

				#endregion
				
				#region Storybooks
				
				case MediaType.Storybook:
					return "Storybook";

				#endregion

				#region Examinations
					
				case MediaType.Exam:
					return "Exam";

				#endregion

				default:
					return MakeDisplayName(mediaType.ToString());
			}
		}
		
		/// <summary>
		/// Makes a nice display name.
		/// </summary>
		/// <param name="name">The name.</param>
        private static string MakeDisplayName(string name) {
		
			var result = new System.Text.StringBuilder(name.Length * 2);
			
			var previousWasLowercase = false;
			
			for(var i = 0; i < name.Length; ++i) {
				
				var c = name[i];

				if(Char.IsLetter(c) && Char.IsUpper(c)) {
					if(previousWasLowercase){
						result.Append(' ');
						previousWasLowercase = false;	
					}
				}
				else{
					previousWasLowercase = true;
				}
				
				result.Append(c);
			}
			
			return result.ToString();
		}
		
		#endregion
		
		#region Framework Interface

        internal void Initialize(ContentDatabase database) {

            this.database = database;
            
			if(this.parentLearningPathID != 0) {
				this.parent = database.GetLearningPathByID(this.parentLearningPathID);
				
				if(this.parent != null) {
					this.parent.RegisterContent(this);
				}
				else {
					Debug.LogErrorFormat("[ContentDatabase] Unable to find a learning path with the ID: {0}", parentLearningPathID);
				}
			}
        }

		#endregion

		#region Public Interface
		
		/// <summary>
		/// Gets the icon file.
		/// </summary>
        public AssetFile GetIconFile() {
            
			if(this.iconFileID == 0) {
                return null;
            }

            var result = this.database.GetAssetFileByID(this.iconFileID);
			
            if(result == null) {
                Debug.LogErrorFormat("[ContentDatabase] Unable to find asset file with ID: {0}", iconFileID);
            }

            return result;
        }
		
		/// <summary>
		/// Gets the array of asset files for this content.
		/// </summary>
        public AssetFile[] GetAssetFiles(){

            var files = new List<AssetFile>(assetFileIDs.Length);

			for(var i = 0; i < assetFileIDs.Length; ++i){

                var file = database.GetAssetFileByID(assetFileIDs[i]);

				if(file != null){
					files.Add(file);
				}
				else{
					Debug.LogErrorFormat("[ContentDatabase] Unable to find asset file with ID: {0}", assetFileIDs[i]);
				}
			}

            return files.ToArray();
        }

        /// <summary>
        /// Applies the startup parameters defined for this content.
        /// </summary>
        /// <param name="clearFirst">if set to <c>true</c> [clear first].</param>
        public void ApplyParameters(bool clearFirst = true) {

            ContentStartupParameters csp = ContentApplication.ContentStartupParameters;

            if(clearFirst) {
                csp.ClearAllStartupParameters();
            }

            if(parameters == null) {
                return;
            }

            int count = parameters.Length;

            for(int i = 0; i < count; ++i) {

                var p = parameters[i];
                var name = p.Name;
                var value = p.Value;

                CommonStartupParameter param = null;
                
                if(value is bool) {
                    param = new GenericStartupParameter<bool>(name, (bool)value);
                }
                else if(value is float) {
                    param = new GenericStartupParameter<float>(name, (float)value);
                }
                else if(value is int) {
                    param = new GenericStartupParameter<int>(name, (int)value);
                }
                else if(value is string) {
                    param = new GenericStartupParameter<string>(name, (string)value);
                }
                else if(value is string[]) {
                    param = new GenericStartupParameter<string[]>(name, (string[])value);
                }
                else if(value is int[]) {
                    param = new GenericStartupParameter<int[]>(name, (int[])value);
                }
                else {
                    Debug.LogErrorFormat("Unsupported content startup parameter value type: {0}", 
                        value != null ? value.GetType().FullName : "null");
                }

                if(param != null) {
                    csp.AddStartupParameter(param, false);
                }
            }
        }

		public override string ToString() {
			
			return string.Format("[{0}: {1} ({2})]", id, name, mediaType);
		}

		#endregion
	}

	/// <summary>
	/// Structure that defines a startup parameter for the content startup parameter system.
	/// </summary>
    [Serializable]
    public struct ContentParameter {

        [SerializedProperty("name")]
        private string name;
        
        [SerializedProperty("value")]
        private object value;

        /// <summary>
        /// Gets name of the parameter.
        /// </summary>
        public string Name {

            get { return name; }
        }

        /// <summary>
        /// Gets the value of the parameter.
        /// </summary>
        public object Value {

            get { return value; }
        }

        public ContentParameter(string name, object value) {
            this.name = name;
            this.value = value;
        }

        public override string ToString() {
            return string.Format("[{0} = {1}]", this.name, this.value);
        }
    }

	#endregion

	#region Course Content Database Data Structures

	/// <summary>
	/// Contains the metadata for a single Course.
	/// </summary>
	[Serializable]
	public sealed class Course {
		
        #region Instance Members (Database Properties)

		[SerializedProperty("course_mid")] 
		private int id = 0;
		
        [SerializedProperty("legacy_id")]
        private string legacyID = null;
        
		[SerializedProperty("subject_mid")]
		private int parentSubjectID = 0;
		
		[SerializedProperty("system_name")]
		private string systemName = null;
		
		[SerializedProperty("name")]
		private string name = null;

		[SerializedProperty("icon_file_id")]
		private int iconFileID = 0;

		#endregion
		
		#region Instance Members (Internal References)
		
		[NonSerialized]
		private ContentDatabase database = null;

		[NonSerialized]
		private Subject parent = null;

        [NonSerialized]
        private LearningPath[] learningPaths = null;

        [NonSerialized]
        private List<LearningPath> learningPathList = null;
		
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the course ID.
		/// </summary>
		public int ID {
			
			get { return id; }
		}

        /// <summary>
        /// Gets the legacy course ID.
        /// </summary>
        public string LegacyID {

            get { return legacyID; }
        }

		/// <summary>
		/// Gets the ID for the parent subject.
		/// </summary>
		public int ParentSubjectID {
			
			get { return parentSubjectID; }
		}

		/// <summary>
		/// Gets the parent subject.
		/// </summary>
        public Subject Parent {

            get { return parent; }
        }

		/// <summary>
		/// Gets the hard-coded system name for this course.
		/// </summary>
		/// <remarks>
		/// Course names are created in Filemaker and the system name is used to sanity check
		/// that the actual values in the course database match what we expect. For example,
		/// the reading course must have the system name "reading", etc.
		/// </remarks>
		public string SystemName {
			
			get { return systemName; }
		}

		/// <summary>
		/// Gets the user-editable name for this course.
		/// </summary>
		/// <remarks>
		/// This value may come out of SQL corrupted! Filemaker doesn't support UTF-8 and handles
		/// foreign characters incorrectly. The values in the system name do not have this problem and
		/// are safe to use as keys to lookup localized text.
		/// </remarks>
		public string Name {
			
			get { return name; }
		}

		/// <summary>
		/// Gets the asset file ID used for the icon for this content.
		/// </summary>
		/// <remarks>
		/// This ID may be zero if no icon is assigned for this content. Use <see cref="GetIconFile"/> to
		/// get the icon file.
		/// </remarks>
		public int IconFileID {
			
			get { return iconFileID; }
		}
		
		/// <summary>
		/// Determines if this content has an icon or not.
		/// </summary>
		public bool HasIcon {

			get { return iconFileID != 0; }
		}
		
        /// <summary>
        /// Gets the number of learning paths in this course.
        /// </summary>
        public int LearningPathCount {
		
			get { return learningPaths == null ? 0 : learningPaths.Length; }
		}

        /// <summary>
        /// Gets the array of learning paths in this course.
        /// </summary>
        public LearningPath[] LearningPaths {
		
			get { return learningPaths; }
		}

		#endregion
		
		#region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Course"/> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="legacyID">The legacy ID.</param>
        /// <param name="subjectID">The subject ID.</param>
        /// <param name="systemName">Name of the system.</param>
        /// <param name="name">The name.</param>
        /// <param name="iconFileID">The icon file ID.</param>

        internal Course(int id, string legacyID, int subjectID, string systemName, string name, int iconFileID) {

			this.id = id;
            this.legacyID = legacyID;
			this.parentSubjectID = subjectID;
			this.systemName = systemName;
			this.name = name;
            this.iconFileID = iconFileID;
        }
		
        /// <summary>
        /// Initializes the specified database.
        /// </summary>
        /// <param name="database">The database instance.</param>
        internal void Initialize(ContentDatabase database) {

			this.database = database;
			
			// Tell the subject about us
			this.parent = database.GetSubjectByID(this.parentSubjectID);

			if(this.parent != null) {
				this.parent.RegisterCourse(this);
			}
			else {
				Debug.LogErrorFormat("[ContentDatabase] Unable to find a subject with the ID: {0}", this.parentSubjectID);
			}

            // Copy our learning path list
            if(learningPathList != null && learningPathList.Count > 0) {
                this.learningPaths = learningPathList.ToArray();
                this.learningPathList = null;
            }
            else {
                this.learningPaths = new LearningPath[0];
                this.learningPathList = null;
            }
        }

        /// <summary>
        /// Registers the learning path instance. Should only be called internally within the course.
        /// </summary>
        /// <param name="learningPath">The learning path instance.</param>
        internal int RegisterLearningPath(LearningPath learningPath) {

            if(learningPathList == null) {
               learningPathList = new List<LearningPath>(100);
            }

            int index = learningPathList.Count;

            learningPathList.Add(learningPath);

            return index;
        }

		#endregion
		
		#region Public Interface
		
		/// <summary>
		/// Gets the icon file.
		/// </summary>
        public AssetFile GetIconFile() {
            
			if(this.iconFileID == 0) {
                return null;
            }

            var result = this.database.GetAssetFileByID(this.iconFileID);
			
            if(result == null) {
                Debug.LogErrorFormat("[ContentDatabase] Unable to find asset file with ID: {0}", this.iconFileID);
            }

            return result;
        }
		
        /// <summary>
        /// Gets the learning path information at a given index.
        /// </summary>
        /// <returns>The learning path information.</returns>
        /// <param name="index">The learning path index.</param>
        public LearningPath GetLearningPath(int index) {

            if(learningPaths != null && index >= 0 && index < learningPaths.Length) {
                return learningPaths[index];
            }

            return null;
        }
		
		#endregion

        #region Object Overrides

        public override string ToString() {

			return string.Format("[{0}: {1} ({2})]", this.id, this.name, this.systemName);
		}

        #endregion
	}
	
	#endregion
	#region Learning Path Database Data Structures

	/// <summary>
	/// Contains the metadata for a single learning path.
	/// </summary>
	[Serializable]
	public sealed class LearningPath {
		
		#region Instance Members (Database Properties)
		
		[SerializedProperty("learning_path_mid")]
		private int id = 0;

        [SerializedProperty("course_mid")]
		private int parentCourseID = 0;

		[SerializedProperty("name")]
		private string name = null;

		#endregion
		
		#region Instance Members (Dynamic Properties)

		[NonSerialized]
        private Course parent = null;

		[NonSerialized]
        private int index = -1;

		[NonSerialized]
        private Content[] contents = null;

		[NonSerialized]
        private List<Content> contentList = null;

        [NonSerialized]
        private LearningPathNode[] nodes = null;

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets the learning path ID.
		/// </summary>
		public int ID {
			
			get { return id; }
		}

		/// <summary>
		/// Gets the ID of the parent course.
		/// </summary>
		public int ParentCourseID {

			get { return parentCourseID; }
		}

		/// <summary>
		/// Gets the parent course containing this learning path.
		/// </summary>
		public Course Parent {

			get { return parent; }
		}

		/// <summary>
		/// Gets the zero-based index of this learning path within its parent course.
		/// </summary>
		public int Index {

			get { return index; }
		}
		
		/// <summary>
		/// Gets the one-based number of this learning path within its parent course.
		/// </summary>
        public int Number {

            get { return index + 1; }
        }
		
		/// <summary>
		/// Gets the user-editable name for this learning path.
		/// </summary>
		/// <remarks>
		/// This value may come out of SQL corrupted! Filemaker doesn't support UTF-8 and handles
		/// foreign characters incorrectly. The values in the system name do not have this problem and
		/// are safe to use as keys to lookup localized text.
		/// </remarks>
		public string Name {
			
			get { return name; }
		}
		
		/// <summary>
		/// Gets the total number of indexed content in this learning path.
		/// </summary>
        public int ContentCount {
		
			get { return contents == null ? 0 : contents.Length; }
		}
		
		/// <summary>
		/// Gets the collection of content in this learning path, sorted by index.
		/// </summary>
        public Content[] Contents {
		
			get { return contents; }
		}
		
		/// <summary>
		/// Gets the total number of nodes in this learning path.
		/// </summary>
        public int NodeCount {
		
			get { return nodes == null ? 0 : nodes.Length; }
		}
		
		/// <summary>
		/// Gets the collection of nodes in this learning path.
		/// </summary>
        public LearningPathNode[] Nodes {
		
			get { return nodes; }
		}
		
		#endregion
		
		#region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LearningPath"/> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="courseID">The course ID.</param>
        /// <param name="name">The name.</param>
        internal LearningPath(int id, int courseID, string name) {

			this.id = id;
			this.parentCourseID = courseID;
			this.name = name;
        }

        /// <summary>
        /// Initializes the specified database.
        /// </summary>
        /// <param name="database">The database instance.</param>
        internal void Initialize(ContentDatabase database) {

			// Remember our parent course
			this.parent = database.GetCourseByID(this.parentCourseID);

			// Tell our parent about us so it can count us as a child that it knows about
			if(this.parent != null) {
				this.index = this.parent.RegisterLearningPath(this);
			}
			else {
				Debug.LogErrorFormat("[ContentDatabase] Unable to find a course with the ID: {0}", this.parentCourseID);
			}

			// Copy our content list
			if(contentList != null && contentList.Count > 0) {
				this.contents = contentList.ToArray();
				this.contentList = null;
			}
			else {
				this.contents = new Content[0];
				this.contentList = null;
			}

            // Sanity check our nodes array
            int maxNodeIndex = -1;

            for (int i = 0; i < this.contents.Length; ++i) {
                if (this.contents[i].NodeIndex > maxNodeIndex) {
                    maxNodeIndex = this.contents[i].NodeIndex;
                }
            }

            this.nodes = new LearningPathNode[maxNodeIndex + 1];

            for (int i = 0; i < this.nodes.Length; ++i) {
                this.nodes[i] = new LearningPathNode(this, i);
            }

            for (int i = 0; i < this.contents.Length; ++i) {

                var c = this.contents[i];
                this.nodes[c.NodeIndex].RegisterContent(c);
            }

            for (int i = 0; i < this.nodes.Length; ++i) {
                this.nodes[i].FinalizeContent();
            }
        }
        
		/// <summary>
		/// Registers the content instance. Should only be called internally within the learning path.
		/// </summary>
		/// <param name="content">The content instance.</param>
        internal void RegisterContent(Content content) {

			if(contentList == null) {
				contentList = new List<Content>(200);
			}

			contentList.Add(content);
        }

		#endregion

		#region Public Interface
		
		/// <summary>
		/// Gets the content information at a given index.
		/// </summary>
		/// <returns>The content information.</returns>
		/// <param name="index">The content index.</param>
        public Content GetContent(int index) {

			if(contents != null && index >= 0 && index < contents.Length) {
				return contents[index];
			}

			return null;
        }
		
        /// <summary>
        /// Gets the node at a given index.
        /// </summary>
        /// <returns>The node.</returns>
        /// <param name="index">The node index.</param>
        public LearningPathNode GetNode(int index) {

            if(nodes != null && index >= 0 && index < nodes.Length) {
                return nodes[index];
            }

            return null;
        }
		
		#endregion

        #region Object Overrides

        public override string ToString() {

            return string.Format("[{0}: {1}]", this.id, this.name);
        }

        #endregion
	}

    #endregion
    #region Learning Path Node Data Structures

    /// <summary>
    /// Represents a single level in a learning path.
    /// </summary>
    public sealed class LearningPathNode {

        #region Instance Fields

        private readonly LearningPath parent;

        private readonly int nodeIndex;

        private Content[] contents = null;

        private List<Content> contentList = null;

        #endregion

        #region Public Properties

        /// <summary>
		/// Gets the parent learning path.
		/// </summary>
		public LearningPath Parent {
			
			get { return parent; }
		}
		
		/// <summary>
		/// Gets the zero-based index of this learning path node.
		/// </summary>
		public int Index {
			
			get { return nodeIndex; }
		}
		
		/// <summary>
		/// Gets the one-based number of this learning path node.
		/// </summary>
        public int Number {

            get { return nodeIndex + 1; }
        }

        /// <summary>
        /// Gets the total number of content in this node.
        /// </summary>
        public int ContentCount {

            get { return contents == null ? 0 : contents.Length; }
        }

        /// <summary>
        /// Gets the collection of content in this learning path node, sorted by index.
        /// </summary>
        public Content[] Contents {

            get { return contents; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LearningPathNode"/> class.
        /// </summary>
        /// <param name="parent">The parent learning path.</param>
        /// <param name="nodeIndex">Node index.</param>
        internal LearningPathNode(LearningPath parent, int nodeIndex) {

            this.parent = parent;
            this.nodeIndex = nodeIndex;
            this.contentList = new List<Content>(10);
        }

        #endregion

        #region Instance Methods
        
		/// <summary>
		/// Registers the content instance. Should only be called internally within the learning path.
		/// </summary>
		/// <param name="content">The content instance.</param>
		internal void RegisterContent(Content content) {
		
			contentList.Add(content);
		}

        /// <summary>
        /// Flattens the current content list and finishes setting up this node.
        /// </summary>
        internal void FinalizeContent() {

            // Sort the content
            contentList.Sort((x, y) => x.IndexInNode.CompareTo(y.IndexInNode));

            // Flatten to an array
            this.contents = contentList.ToArray();
            this.contentList = null;
        }

        /// <summary>
        /// Gets the content information at a given index.
        /// </summary>
        /// <returns>The content information.</returns>
        /// <param name="index">The content index.</param>
        public Content GetContent(int index) {

            if(contents != null && index >= 0 && index < contents.Length) {
                return contents[index];
            }

            return null;
        }

		#endregion

        #region Object Overrides

        public override string ToString() {

            return string.Format("[{0} node {1}]", parent.ID, nodeIndex);
        }

        #endregion
    }
	
	#endregion

	#region Resource Database Data Structures

	/// <summary>
	/// Contains the mapping data of a resource to an underlying storage file.
	/// </summary>
	[Serializable]
	public sealed class ResourceAsset {
		
		#region Instance Members (Database Properties)
		
		[SerializedProperty("resource_asset_mid")]
		private string id = null;

		[SerializedProperty("file_id")]
		private int fileID = 0;

		[SerializedProperty("dependency_list")]
		private string[] dependencies = null;
		
		#endregion

		#region Instance Fields
		
		[NonSerialized]
		private ContentDatabase database = null;
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets the ID of this resource.
		/// </summary>
		public string ID {
			
			get { return id; }
		}
		
		/// <summary>
		/// Gets the file ID of this resource.
		/// </summary>
		public int FileID {
			
			get { return fileID; }
		}
		
		/// <summary>
		/// Gets an array of dependency names for this asset.
		/// </summary>
		public string[] Dependencies {
			
			get { return this.dependencies; }
		}
		
		#endregion
		
		#region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceAsset"/> class.
        /// </summary>
        /// <param name="id">The resource ID.</param>
        /// <param name="fileID">The file ID.</param>
        /// <param name="dependencies">The asset dependency list.</param>
        internal ResourceAsset(string id, int fileID, string[] dependencies) {
			
			this.id = id;
			this.fileID = fileID;
			this.dependencies = dependencies;
        }

        /// <summary>
        /// Initializes the specified database.
        /// </summary>
        /// <param name="database">The database instance.</param>
        internal void Initialize(ContentDatabase database) {

            this.database = database;
        }

		#endregion		
		
		#region Public Interface
		
		/// <summary>
		/// Gets the asset file for this resource.
		/// </summary>
        public AssetFile GetFile() {
            
            var result = this.database.GetAssetFileByID(this.fileID);
			
            if(result == null) {
                Debug.LogErrorFormat("[ContentDatabase] Unable to find asset file with ID: {0}", this.fileID);
            }

            return result;
        }
		
		#endregion

        #region Object Overrides

        public override string ToString() {

			return string.Format("[{0}: {1}]", this.id, this.fileID);
		}

        #endregion
	}

	#endregion
	#region Subject Database Data Structures
	
	/// <summary>
	/// Contains the metadata for a single subject.
	/// </summary>
	[Serializable]
	public sealed class Subject {
		
        #region Instance Members (Database Properties)

        [SerializedProperty("subject_mid")]
		private int id = 0;

		[SerializedProperty("name")]
		private string name = null;

		[SerializedProperty("icon_file_id")]
		private int iconFileID = 0;

		#endregion
		
		#region Instance Fields

		[NonSerialized]
		private ContentDatabase database = null;

        [NonSerialized]
        private Course[] courses = null;

        [NonSerialized]
        private List<Course> courseList = null;
		
		#endregion
		
		#region Public Properties

		/// <summary>
		/// Gets the subject ID.
		/// </summary>
		public int ID {
			
			get { return id; }
		}

		/// <summary>
		/// Gets the user defined text name of this subject.
		/// </summary>
		/// <remarks>
		/// This value may come out of SQL corrupted! Filemaker doesn't support UTF-8 and handles
		/// foreign characters incorrectly. The values in the system name do not have this problem and
		/// are safe to use as keys to lookup localized text.
		/// </remarks>
		public string Name {
			
			get { return name; }
		}

		/// <summary>
		/// Gets the asset file ID used for the icon for this content.
		/// </summary>
		/// <remarks>
		/// This ID may be zero if no icon is assigned for this content. Use <see cref="GetIconFile"/> to
		/// get the icon file.
		/// </remarks>
		public int IconFileID {
			
			get { return iconFileID; }
		}
		
		/// <summary>
		/// Determines if this content has an icon or not.
		/// </summary>
		public bool HasIcon {

			get { return iconFileID != 0; }
		}

        /// <summary>
        /// Gets the number of courses in this subject.
        /// </summary>
        public int CourseCount {
		
			get { return courses == null ? 0 : courses.Length; }
		}

        /// <summary>
        /// Gets the array of courses in this subject.
        /// </summary>
        public Course[] Courses {
		
			get { return courses; }
		}
		
		#endregion
		
		#region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Subject"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="iconFileID">The icon file ID.</param>
        internal Subject(int id, string name, int iconFileID) {

			this.id = id;
			this.name = name;
            this.iconFileID = iconFileID;
        }

        /// <summary>
        /// Initializes the specified database.
        /// </summary>
        /// <param name="database">The database instance.</param>
        internal void Initialize(ContentDatabase database) {

			this.database = database;
			
            // Copy our course list
            if(courseList != null && courseList.Count > 0) {
                this.courses = courseList.ToArray();
                this.courseList = null;
            }
            else {
                this.courses = new Course[0];
                this.courseList = null;
            }
        }
        
        /// <summary>
        /// Registers the course instance. Should only be called internally within the subject.
        /// </summary>
        /// <param name="course">The course instance.</param>
        internal void RegisterCourse(Course course) {

			if(courseList == null) {
				courseList = new List<Course>(100);
			}

			courseList.Add(course);
        }

		#endregion

		#region Public Interface
		
		/// <summary>
		/// Gets the icon file.
		/// </summary>
        public AssetFile GetIconFile() {
            
            if(this.iconFileID == 0) {
                return null;
            }
            
            var result = this.database.GetAssetFileByID(this.iconFileID);
			
            if(result == null) {
                Debug.LogErrorFormat("[ContentDatabase] Unable to find asset file with ID: {0}", this.iconFileID);
            }

            return result;
        }
		
        /// <summary>
        /// Gets the course information at a given index.
        /// </summary>
        /// <returns>The course information.</returns>
        /// <param name="index">The course index.</param>
        public Course GetCourse(int index) {

            if(courses != null && index >= 0 && index < courses.Length) {
                return courses[index];
            }

            return null;
        }
		
		#endregion

        #region Object Overrides

        public override string ToString() {

			return string.Format("[{0}: {1}]", this.id, this.name);
		}

        #endregion
	}

	#endregion
}
