using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalleVik
{
    /// <summary>
    /// Represents a message in the inbox or outbox
    /// </summary>
    public class AccountMessage: INotifyPropertyChanged
    {
        #region Properties

        int accountId;
        /// <summary>
        /// Gets or sets the account id associated with this inbox message
        /// </summary>
        [JsonProperty("account_id")]
        public int AccountId {
            get { return accountId; }
            set {
                // Returning early on an equal value keeps bindings from being notified when
                // nothing changed, for example when the same JSON is deserialized again.
                if (accountId == value)
                    return;
                
                accountId = value;
                OnPropertyChanged("AccountId");
            }
        }
        
        int accountMessageId;
        /// <summary>
        /// Gets or sets the account message id
        /// </summary>
        [JsonProperty("account_message_id")]
        public int AccountMessageId {
            get { return accountMessageId; }
            set {
                if (accountMessageId == value)
                    return;
                
                accountMessageId = value;
                OnPropertyChanged("AccountMessageId");
            }
        }
        
        DateTime createDate;
        /// <summary>
        /// Gets or sets the create date
        /// </summary>
        [JsonProperty("create_date")]
        public DateTime CreateDate {
            get { return createDate; }
            set {
                // DateTime.Equals compares ticks only, so two values with the same time but a
                // different Kind count as equal and raise no change.
                if (createDate.Equals(value))
                    return;
                
                createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        
        bool deleted;
        /// <summary>
        /// Gets or sets the deleted status
        /// </summary>
        [JsonProperty("deleted")]
        public bool Deleted {
            get { return deleted; }
            set {
                if (deleted == value)
                    return;
                
                deleted = value;
                OnPropertyChanged("Deleted");
            }
        }

        string message;
        /// <summary>
        /// Gets or sets the message
        /// </summary>
        [JsonProperty("message")]
        public string Message {
            get { return message; }
            set {
                // The comparison is case-sensitive, so changing "Hello" to "HELLO" stores the new
                // text and raises a change. The other string properties follow the same rule.
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;
                
                message = value;
                OnPropertyChanged("Message");
            }
        }

        int senderAccountId;
        /// <summary>
        /// Gets or sets the sender account id
        /// </summary>
        [JsonProperty("sender_account_id")]
        public int SenderAccountId {
            get { return senderAccountId; }
            set {
                if (senderAccountId == value)
                    return;
                
                senderAccountId = value;
                OnPropertyChanged("SenderAccountId");
            }
        }
        
        bool senderActive;
        /// <summary>
        /// Gets or sets whether or not the sender is currently active in the DalleVik App
        /// </summary>
        [JsonProperty("sender_active")]
        public bool SenderActive {
            get { return senderActive; }
            set {
                if (senderActive == value)
                    return;
                
                senderActive = value;
                OnPropertyChanged("SenderActive");
            }
        }
        
        string senderMood;
        /// <summary>
        /// Gets or sets the last mood of the sender
        /// </summary>
        [JsonProperty("sender_mood")]
        public string SenderMood {
            get { return senderMood; }
            set {
                if (string.Equals(senderMood, value, StringComparison.Ordinal))
                    return;
                
                senderMood = value;
                OnPropertyChanged("SenderMood");
            }
        }
        
        string senderPhotoFilename;
        /// <summary>
        /// Gets or sets the profile photo filename of the sender
        /// </summary>
        [JsonProperty("sender_photo_filename")]
        public string SenderPhotoFilename {
            get { return senderPhotoFilename; }
            set {
                if (string.Equals(senderPhotoFilename, value, StringComparison.Ordinal))
                    return;
                
                senderPhotoFilename = value;
                // ImageUrl is computed from this filename, so bindings to it must be told it
                // changed as well.
                OnPropertyChanged("ImageUrl");
                OnPropertyChanged("SenderPhotoFilename");
            }
        }

        string senderUsername;
        /// <summary>
        /// Gets or sets the username of the sender
        /// </summary>
        [JsonProperty("sender_username")]
        public string SenderUsername {
            get { return senderUsername; }
            set {
                if (string.Equals(senderUsername, value, StringComparison.Ordinal))
                    return;

                senderUsername = value;
                OnPropertyChanged("SenderUsername");
            }
        }

        string subject;
        /// <summary>
        /// Gets or sets the subject
        /// </summary>
        [JsonProperty("subject")]
        public string Subject {
            get { return subject; }
            set {
                if (string.Equals(subject, value, StringComparison.Ordinal))
                    return;
                
                subject = value;
                OnPropertyChanged("Subject");
            }
        }
        
        bool unread;
        /// <summary>
        /// Gets or sets whether or not the message is unread
        /// </summary>
        [JsonProperty("unread")]
        public bool Unread {
            get { return unread; }
            set {
                if (unread == value)
                    return;
                
                unread = value;
                OnPropertyChanged("Unread");
            }
        }
        
        string url;
        /// <summary>
        /// Gets or sets the url to navigate to when this message is tapped
        /// </summary>
        [JsonProperty("url")]
        public string Url {
            get { return url; }
            set {
                if (string.Equals(url, value, StringComparison.Ordinal))
                    return;
                
                url = value;
                OnPropertyChanged("Url");
            }
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// Returns the message for the specified acount message id
        /// </summary>
        public static async Task<AccountMessage> GetAccountMessage(int accountMessageId)
        {
            // send request
            var requestResult = await Web.Instance.RequestDataAsync("get-account-messages", new { accountMessageId = accountMessageId }).ConfigureAwait(false);
            // Because of ConfigureAwait(false), the rest of this method may run off the UI thread.
            // A failed request yields null rather than throwing, so callers must check for null.
            if (requestResult.Exception != null)
                return null;
            
            // parse result
            var jsonResult = requestResult.Data["account_messages"].ToString();
            var results = JsonConvert.DeserializeObject<List<AccountMessage>>(jsonResult);
            // An empty result list also gives null, the same as a failed request.
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Returns a list of account messages
        /// </summary>
        public static async Task<List<AccountMessage>> GetAccountMessages(int limit = 100, int offset = 0, string searchTerms = null)
        {
            // send request
            var requestResult = await Web.Instance.RequestDataAsync("get-account-messages", new { limit = limit, offset = offset, searchTerms = searchTerms }).ConfigureAwait(false);

            // Null means the request failed, while an empty list means no messages matched, so
            // callers can tell the two apart.
            if (requestResult.Exception != null)
                return null;

            // parse result
            var jsonResult = requestResult.Data["account_messages"].ToString();
            // Paging is by offset and limit. With the default limit of 100, the third page is
            // requested with offset 200.
            var results = JsonConvert.DeserializeObject<List<AccountMessage>>(jsonResult);
            return results;
        }
        #endregion

        #region Images

        /// <summary>
        /// Gets the image url
        /// </summary>
        [JsonIgnore]
        public string ImageUrl {
            get {
                var app = (App)App.Current;
                // A null filename falls back to the generic photo, but an empty string does not.
                // For example, "abc.jpg" is passed on as "/profile_pics/abc.jpg". The cast assumes
                // App.Current is this app's App class and throws otherwise.
                return app.GetImageUrl("/profile_pics/" + (SenderPhotoFilename ?? "generic_profile_photo.png"));
            }
        }
        #endregion

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Keeps the event's subscribers out of binary serialization of its backing field.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged (string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a NullReferenceException.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
        }
        #endregion
    }
}
