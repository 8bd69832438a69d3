// Stand-in for the Lotus Notes / Domino COM interop (Interop.Domino), which needs a Notes client on Windows: only the
// types and members that src/ calls, written from the callers, in the interop's shape (interfaces plus the
// NotesSessionClass coclass). No job of this program's configuration (Office 365 source, delete job) reaches it, so
// every member is compile-only: methods and the NotesVersion getter throw NotSupportedException naming the member.
// Enums hold only the values the code names.
using System;

namespace Domino
{
    public enum ACLLEVEL { ACLLEVEL_READER }
    public enum EMBED_TYPE { EMBED_ATTACHMENT }
    public enum EOL_TYPE { EOL_NONE }
    public enum MIME_ENCODING { ENC_IDENTITY_8BIT }

    public interface NotesSession
    {
        string NotesVersion { get; }
        void Initialize(string pwd = "");
        NotesDatabase GetDatabase(string server, string dbfile, bool createOnFail = true);
        NotesStream CreateStream();
    }

    public class NotesSessionClass : NotesSession
    {
        public NotesSessionClass() { }
        public string NotesVersion => throw new NotSupportedException("NotesSession.NotesVersion");
        public void Initialize(string pwd = "") => throw new NotSupportedException("NotesSession.Initialize");
        public NotesDatabase GetDatabase(string server, string dbfile, bool createOnFail = true) => throw new NotSupportedException("NotesSession.GetDatabase");
        public NotesStream CreateStream() => throw new NotSupportedException("NotesSession.CreateStream");
    }

    public interface NotesDatabase
    {
        NotesDatabase CreateFromTemplate(string server, string dbfile, bool inherit, object maxSize = null);
        void GrantAccess(string name, ACLLEVEL level);
        NotesDocument CreateDocument();
    }

    public interface NotesDocument
    {
        NotesItem ReplaceItemValue(string itemName, object value);
        NotesMIMEEntity CreateMIMEEntity(string itemName = "Body");
        NotesRichTextItem CreateRichTextItem(string name);
        bool Save(bool force, bool createResponse, bool markRead = false);
        void PutInFolder(string name, bool createOnFail = false);
    }

    public interface NotesItem { }

    public interface NotesRichTextItem : NotesItem
    {
        NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string @class, string source, string name = "");
    }

    public interface NotesEmbeddedObject { }

    public interface NotesMIMEEntity
    {
        void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding);
    }

    public interface NotesStream
    {
        int WriteText(string text, EOL_TYPE eolType = EOL_TYPE.EOL_NONE);
    }
}
