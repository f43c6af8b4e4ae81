// Plain stand-in of the Android phone and of the app's Java plugins (not their code): the plugin methods the app calls
// through AndroidJavaObject answer from a small device state in the data folder (device.json: phone number, locale,
// phone-book contacts, SMS threads, preferences, messenger accounts; the gallery's albums are the folders under
// Gallery/), record what they are asked, and send results and events back as base64 protobuf MessageWrapper strings on
// the next frame, as the Java side does through UnitySendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace AndroidDevice
{
    public class State
    {
        public string PhoneNumber, Locale;
        public List<Contact> Contacts = new List<Contact>();
        public List<SmsThread> Sms = new List<SmsThread>();
        public Dictionary<string, string> Preferences = new Dictionary<string, string>();
        /// <summary>Accounts of the multi-messenger plugin by network ("FACEBOOK").</summary>
        public Dictionary<string, Messenger> Messengers = new Dictionary<string, Messenger>();
    }

    /// <summary>A phone-book entry; Photo is a file in the data folder.</summary>
    public class Contact { public long Id; public string Name, Photo; public List<string> PhoneNumbers = new List<string>(); }

    public class SmsThread { public string Partner; public List<Sms> Messages = new List<Sms>(); }

    public class Sms { public string Body; public DateTime Date; public bool Outgoing, Read; }

    public class Messenger { public List<MessengerUser> Users = new List<MessengerUser>(); public List<MessengerConversation> Conversations = new List<MessengerConversation>(); }

    public class MessengerUser { public string Id, Name, Image; }

    public class MessengerConversation { public string Id; public List<string> Users = new List<string>(); public List<MessengerMessage> Messages = new List<MessengerMessage>(); }

    /// <summary>A message; Sender "me" is the phone's owner.</summary>
    public class MessengerMessage { public string Sender, Body; public DateTime Date; public bool Unread; }

    public static class Phone
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, PropertyNameCaseInsensitive = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly object gate = new object();
        static State state;
        static long lastCallId;

        /// <summary>Raised on the main thread with each base64 MessageWrapper the plugins send to Unity.</summary>
        public static event Action<string> MessageToUnity;

        /// <summary>What the phone was asked to do (SMS sent, keyboard opened, APK installed, ...), also printed.</summary>
        public static readonly List<string> Records = new List<string>();

        static string StateFile => Path.Combine(Application.persistentDataPath, "device.json");
        static string GalleryFolder => Path.Combine(Application.persistentDataPath, "Gallery");

        /// <summary>The device state, read from device.json on first use.</summary>
        public static State State
        {
            get
            {
                lock (gate)
                    return state ?? (state = File.Exists(StateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile), Json) : new State());
            }
        }

        static void Save() { File.WriteAllText(StateFile, JsonSerializer.Serialize(State, Json)); }

        static void Record(string what)
        {
            lock (Records) Records.Add(what);
            Console.WriteLine("Device: " + what);
        }

        /// <summary>An SMS arrives: it is stored in its thread and the SMS plugin tells the app.</summary>
        public static void ReceiveSms(string from, string body)
        {
            lock (gate)
            {
                var sms = new Sms { Body = body, Date = DateTime.UtcNow };
                Thread(from).Messages.Add(sms);
                Save();
                Send(3, new Proto().Text(1, from).Text(2, body).Int(3, Millis(sms.Date)));
            }
        }

        internal static object Call(string javaClass, string method, object[] a)
        {
            if (method == "onInitialize" || method == "cancel") return null;
            lock (gate)
            {
                var s = State;
                switch (javaClass.Substring(javaClass.LastIndexOf('.') + 1) + "." + method)
                {
                    case "PhonePlugin.getDevicePhoneNumber": return s.PhoneNumber;
                    case "PhonePlugin.getLocale": return s.Locale;
                    case "ContactsPlugin.getContacts":
                        return Async(() => s.Contacts.Aggregate(new Proto(), (p, c) => p.Msg(1, new Proto().Int(1, c.Id).Text(2, c.Name).Texts(3, c.PhoneNumbers))));
                    case "ContactsPlugin.getContactPhoto":
                        return Async(() => Image(s.Contacts.FirstOrDefault(c => c.Id == Convert.ToInt64(a[0]))?.Photo, a[1]));
                    case "GalleryPlugin.getAndroidGalleryBuckets":
                        return Async(() => Gallery().GroupBy(i => i.Bucket).Aggregate(new Proto(), (p, b) =>
                            p.Msg(1, new Proto().Text(1, b.Key).Text(2, b.Key).Int(3, b.First().Id).Int(4, b.Count()))));
                    case "GalleryPlugin.getImageMediaIdsInBucket":
                        return Async(() => Gallery().Where(i => i.Bucket == (string)a[0]).Aggregate(new Proto(), (p, i) => p.Int(1, i.Id)));
                    case "GalleryPlugin.getSquaredImageFromMediaId": return Async(() => Image(GalleryFile(a[0]), a[1]));
                    case "GalleryPlugin.getFilePathFromMediaId": return GalleryFile(a[0]);
                    case "KeyboardPlugin.openKeyboard": Record("keyboard opened with \"" + a[0] + "\"" + (Equals(a[5], true) ? " in SMS mode" : "")); return null;
                    case "KeyboardPlugin.closeKeyboard": Record("keyboard closed"); return null;
                    case "MicrophonePlugin.startRecording": Record("recording started"); return Async(() => new Proto());
                    case "MicrophonePlugin.stopRecording": Record("recording stopped"); return Async(() => new Proto());
                    case "UpdaterPlugin.installAPK": Record("install APK " + a[0]); return null;
                    case "ToastPlugin.showToast": Record("toast \"" + a[0] + "\""); return null;
                    case "PreferencesPlugin.readValue": return s.Preferences.TryGetValue((string)a[0], out var value) ? value : "";
                    case "PreferencesPlugin.writeValue": s.Preferences[(string)a[0]] = (string)a[1]; Save(); return null;
                    case "CameraPlugin.dispatchTakeImageIntent": return TakePhoto();
                    case "CameraPlugin.dispatchTakeVideoIntent": Send(9, new Proto()); return true;
                    case "SMSPlugin.loadConversations":
                        var since = Convert.ToInt64(a[0]);
                        return Async(() => s.Sms.Aggregate(new Proto(), (p, t) => !t.Messages.Any(m => Millis(m.Date) > since) ? p : p.Msg(1,
                            t.Messages.Where(m => Millis(m.Date) > since).Aggregate(new Proto().Text(1, t.Partner), (q, m) => q.Msg(2,
                                new Proto().Text(1, m.Body).Int(2, Millis(m.Date)).Int(3, Millis(m.Date)).Bool(4, m.Outgoing).Bool(5, m.Read))))));
                    case "SMSPlugin.sendSms":
                        Record("SMS to " + a[1] + ": " + a[2]);
                        Thread((string)a[1]).Messages.Add(new Sms { Body = (string)a[2], Date = DateTime.UtcNow, Outgoing = true, Read = true });
                        Save();
                        Send(4, new Proto().Text(1, (string)a[0]).Bool(2, true));
                        Send(4, new Proto().Text(1, (string)a[0]).Bool(2, true).Bool(3, true));
                        return null;
                    case "MultiMessengerPlugin.tryLogin":
                        return Async(() => new Proto().Bool(1, !string.IsNullOrEmpty((string)a[1]) && !string.IsNullOrEmpty((string)a[2])));
                    case "MultiMessengerPlugin.getUsers":
                        return Async(() => Network(a).Users.Aggregate(new Proto(), (p, u) => p.Msg(1, new Proto().Text(1, u.Id).Text(2, u.Name).Text(3, u.Image ?? "").Text(4, u.Image ?? ""))));
                    case "MultiMessengerPlugin.getConversations":
                        return Async(() => Network(a).Conversations.OrderByDescending(c => c.Messages.Select(m => m.Date).DefaultIfEmpty().Max())
                            .Skip(Convert.ToInt32(a[1])).Take(Convert.ToInt32(a[2]))
                            .Aggregate(new Proto(), (p, c) => p.Msg(1, new Proto().Text(1, c.Id).Texts(2, c.Users).Int(3, c.Messages.Count))));
                    case "MultiMessengerPlugin.getMessages":
                        return Async(() =>
                        {
                            var before = Convert.ToInt64(a[3]);
                            var messages = Conversation(a).Messages.Where(m => before == 0 || Seconds(m.Date) < before).ToList();
                            return messages.Skip(Math.Max(0, messages.Count - Convert.ToInt32(a[2]))).Aggregate(new Proto(), (p, m) =>
                                p.Msg(1, new Proto().Text(1, m.Sender).Int(2, Seconds(m.Date)).Text(3, m.Body).Bool(5, m.Unread)));
                        });
                    case "MultiMessengerPlugin.sendMessage":
                        return Async(() =>
                        {
                            Conversation(a).Messages.Add(new MessengerMessage { Sender = "me", Body = (string)a[2], Date = DateTime.UtcNow });
                            Save();
                            Record(a[0] + " message to " + a[1] + ": " + a[2]);
                            return new Proto();
                        });
                    case "MultiMessengerPlugin.markAllAsRead":
                        return Async(() =>
                        {
                            Conversation(a).Messages.ForEach(m => m.Unread = false);
                            Save();
                            return new Proto();
                        });
                }
            }
            // An unknown class or method throws InvalidOperationException in this stub, where
            // Unity's Java bridge raises an AndroidJavaException that carries the Java error.
            throw new InvalidOperationException("java.lang.NoSuchMethodError: " + javaClass + "." + method);
        }

        static long Millis(DateTime t) => (long)(t.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;

        static long Seconds(DateTime t) => Millis(t) / 1000;

        static SmsThread Thread(string partner)
        {
            var thread = State.Sms.FirstOrDefault(t => t.Partner == partner);
            if (thread == null) State.Sms.Add(thread = new SmsThread { Partner = partner });
            return thread;
        }

        static Messenger Network(object[] a) => State.Messengers.TryGetValue((string)a[0], out var m) ? m : new Messenger();

        static MessengerConversation Conversation(object[] a) => Network(a).Conversations.First(c => c.Id == (string)a[1]);

        /// <summary>The pictures under Gallery/ (one album a folder), numbered from 1 as media ids.</summary>
        static List<(long Id, string Bucket, string File)> Gallery() =>
            (Directory.Exists(GalleryFolder) ? Directory.GetFiles(GalleryFolder, "*", SearchOption.AllDirectories) : new string[0])
            .Where(f => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
            .OrderBy(f => f, StringComparer.Ordinal)
            .Select((f, i) => (i + 1L, Path.GetFileName(Path.GetDirectoryName(f)), f)).ToList();

        static string GalleryFile(object mediaId) => Gallery().FirstOrDefault(i => i.Id == Convert.ToInt64(mediaId)).File;

        /// <summary>An AndroidImage of res x res pixels for an existing picture (not decoded: blank grey), none without one.</summary>
        static Proto Image(string file, object res)
        {
            if (file == null || !File.Exists(Path.Combine(Application.persistentDataPath, file))) return new Proto();
            var size = Convert.ToInt32(res);
            return new Proto().Bytes(1, Enumerable.Repeat((byte)0x80, size * size * 4).ToArray());
        }

        /// <summary>The camera app takes a (blank) picture into Gallery/Camera and hands its path back.</summary>
        static object TakePhoto()
        {
            var file = Path.Combine(GalleryFolder, "Camera", "IMG_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmssfff") + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Texture2D.Png(1, 1, new byte[] { 128, 128, 128, 255 }));
            Record("photo taken " + file);
            Send(8, new Proto().Bool(1, true).Text(2, file));
            return true;
        }

        /// <summary>Runs an AsyncTaskRunner task: its id now, its result or exception on the next frame.</summary>
        static long Async(Func<Proto> task)
        {
            var id = ++lastCallId;
            try { Send(2, new Proto().Int(1, id).Bytes(2, task().ToArray())); }
            catch (Exception e) { Send(2, new Proto().Int(1, id).Text(3, e.GetType().Name + ": " + e.Message)); }
            return id;
        }

        /// <summary>Sends a MessageWrapper with the one field set, as UnitySendMessage delivers it: on the next frame.</summary>
        static void Send(int field, Proto message)
        {
            var text = Convert.ToBase64String(new Proto().Msg(field, message).ToArray());
            FrameLoop.Post(() => MessageToUnity?.Invoke(text));
        }
    }

    /// <summary>Writes protobuf fields by number, as the Java side's generated messages do.</summary>
    sealed class Proto
    {
        readonly MemoryStream stream = new MemoryStream();

        void Varint(ulong v)
        {
            for (; v >= 0x80; v >>= 7) stream.WriteByte((byte)(v | 0x80));
            stream.WriteByte((byte)v);
        }

        public Proto Int(int field, long value) { Varint((ulong)field << 3); Varint((ulong)value); return this; }

        public Proto Bool(int field, bool value) => value ? Int(field, 1) : this;

        public Proto Bytes(int field, byte[] value)
        {
            Varint((ulong)field << 3 | 2);
            Varint((ulong)value.Length);
            stream.Write(value, 0, value.Length);
            return this;
        }

        public Proto Text(int field, string value) => value == null ? this : Bytes(field, Encoding.UTF8.GetBytes(value));

        public Proto Texts(int field, IEnumerable<string> values) => values.Aggregate(this, (p, v) => p.Text(field, v));

        public Proto Msg(int field, Proto message) => Bytes(field, message.ToArray());

        public byte[] ToArray() => stream.ToArray();
    }
}
