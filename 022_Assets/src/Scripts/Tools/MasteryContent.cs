/*
 * Wraps a single Content item and reads its ID, media type and parameters straight from it on each
 * access. IsExam is true only when the media type is Exam.
 */
using LibraryContent;
using LibraryContent.Database;

namespace ApplicationUI
{
    public class MasteryContent
    {
        public MasteryContent(Content content)
        {
            this.content = content;
        }

        public Content Content
        {
            get { return content; }
        }

        public int ContentID
        {
            get { return content.ID; }
        }

        public bool IsExam
        {
            get { return content.MediaType == MediaType.Exam; }
        }

        public MediaType MediaType
        {
            get { return content.MediaType; }
        }

        public ContentParameter[] Parameters
        {
            get { return content.Parameters; }
        }

        private Content content;
    }
}
