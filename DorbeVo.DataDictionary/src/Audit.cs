using System;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Audit is a value type. Touch, and the repairs done by the getters, only change the copy they
    /// are called on, not an Audit stored elsewhere.
    /// </summary>
    public struct Audit
    {
        private struct AuditPart
        {
            public Guid idUser;
            public DateTime time;
            public Guid idVersion;
        }
        private AuditPart creator;
        private AuditPart modifier;


        private DataDictionaryItem parentItem;
        
        public DDDataDictionary DataDictionary
        {
            get
            {
                if (parentItem != null)
                    return GetDataDictionary(parentItem);
                return null;
            }
        }

        /// <summary>
        /// Walks up the Parent chain to the first DDDataDictionary, and returns null if the item is
        /// not under one.
        /// </summary>
        private DDDataDictionary GetDataDictionary(DataDictionaryItem item)
        {
            if (item != null)
            {
                if (item is DDDataDictionary)
                    return (DDDataDictionary)item;
                return GetDataDictionary(item.Parent);
            }
            return null;
        }
        
        /// <summary>
        /// The item to whom this audit data belongs
        /// </summary>
        public DataDictionaryItem Parent
        {
            get { return parentItem; }
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Audit"/> struct. All initial values are set to the current audit info in the dictionary.
        /// </summary>
        /// <param name="parent">The parent item.</param>
        public Audit(DataDictionaryItem parent)
        {
            //Should not check parent null here - breaks building dictionary in memory using this constructor
            parentItem = parent;
               
            // Without a reachable dictionary, the ids stay empty and only the time is filled in.
            creator = new AuditPart();
            modifier = new AuditPart();

            creator.idUser = Guid.Empty;
            creator.idVersion = Guid.Empty;
            modifier.idUser = Guid.Empty;
            modifier.idVersion = Guid.Empty;

            creator.time = DateTime.Now;
            // Modified time is copied from the created time, so a new audit starts with both times
            // equal.
            modifier.time = creator.time;

            DDDataDictionary dd = DataDictionary;
            if (dd != null)
            {
                creator.idUser = dd.CurrentUser.Id;
                creator.idVersion = dd.CurrentVersion.Id;
                modifier.idUser = dd.CurrentUser.Id;
                modifier.idVersion = dd.CurrentVersion.Id;
            }
        }

        public Audit(DataDictionaryItem parent, Guid idVersion, Guid idUser) : this(parent, idVersion, idUser, DateTime.Now) { }
        /// <summary>
        /// Creator and modifier get the same version, user and time.
        /// </summary>
        private Audit(DataDictionaryItem parent, Guid idVersion, Guid idUser, DateTime created) : this(parent, idVersion, idUser, created, idVersion, idUser, created) { }
        /// <summary>
        /// Loads from a stored audit group, where each date and its time are combined into one
        /// DateTime.
        /// </summary>
        public Audit(DataDictionaryItem parent, AuditGroup auditGroup) : 
            this(parent,
            auditGroup.CreateVersionNumber.ToGuid(), 
            auditGroup.CreateUser.ToGuid(), 
            auditGroup.CreateDate.ToDateTime(auditGroup.CreateTime), 
            auditGroup.ModifiedVersionNumber.ToGuid(), 
            auditGroup.ModifiedUser.ToGuid(),
            auditGroup.ModifiedDate.ToDateTime(auditGroup.ModifiedTime)) {}

        public Audit(DataDictionaryItem parent, 
            DDDictionaryVersion createdVersion, 
            DDUser creator, 
            DateTime created, 
            DDDictionaryVersion modifiedVersion, 
            DDUser modifior, 
            DateTime modified)
            : this(parent, createdVersion.Id, creator.Id, created, modifiedVersion.Id, modifior.Id, modified)
        {}

        public Audit(DataDictionaryItem parent, 
            Guid createdIdVersion, 
            Guid idCreator, 
            DateTime created, 
            Guid modifiedIdVersion, 
            Guid idModifior,
            DateTime modified)
        {
            //Should not check parent null here - breaks building dictionary in memory using this constructor
            parentItem = parent;

            creator.idUser = idCreator;
            creator.time = created;
            creator.idVersion = createdIdVersion;
            modifier.idUser = idModifior;
            modifier.time = modified;
            modifier.idVersion = modifiedIdVersion;
            
        }
        #endregion
          
        /// <summary>
        /// Ensures that all versions refer to actual versions in the dictionary
        /// </summary>
        private void ValidateDetails()
        {
            DDDataDictionary dd = DataDictionary;
            if(dd != null)
            {
                // Only the creator version is checked. If it is unknown, the version and user of
                // both parts are replaced with the current ones, and the times are kept.
                if(!dd.Versions.Contains(creator.idVersion))
                {
                    //Current time should remain unchanged
                    DDDictionaryVersion ver = dd.CurrentVersion;
                    creator.idVersion  = ver.Id;
                    modifier.idVersion = ver.Id;

                    DDUser user = dd.CurrentUser;
                    creator.idUser  = user.Id;
                    modifier.idUser = user.Id;
                }
            }
        }

        /// <summary>
        /// Returns a copy of this instance. Remapped objects will refer to the current version/user if they cannot be mapped to their original version.
        /// </summary>
        /// <param name="parent">The new parent.</param>
        /// <returns></returns>
        public Audit Clone(DataDictionaryItem parent)
        {
            if(parent == null)
                throw new ArgumentNullException("parent");

            // Copies the raw ids rather than going through the getters, so this instance is not
            // repaired and not saved.
            Audit clone = new Audit(parent, creator.idVersion, creator.idUser, creator.time, modifier.idVersion, modifier.idUser, modifier.time);
            clone.ValidateDetails();
            return clone;
        }

        /// <summary>
        /// Returns a copy of this instance using the current time. Other information is copied from this instance.
        /// </summary>
        /// <param name="parent">The new parent.</param>
        /// <returns></returns>
        public Audit CloneNow(DataDictionaryItem parent)
        {
            if(parent == null)
                throw new ArgumentNullException("parent");

            if(DataDictionary == null)
                return new Audit(parent, creator.idVersion, creator.idUser, DateTime.Now, modifier.idVersion, modifier.idUser, DateTime.Now);

            // Goes through the getters, which may repair this instance and save its parent. The
            // two DateTime.Now calls can differ slightly.
            return new Audit(parent, CreatedVersion, Creator, DateTime.Now, ModifiedVersion, Modifier, DateTime.Now);
        }

        /// <summary>
        /// Updates the audit information, setting the modifier and modified time to the current user and time.
        /// </summary>
        public void Touch()
        {
            // The time is always updated. The user and version change only when a dictionary is
            // reachable.
            modifier.time = DateTime.Now;
            DDDataDictionary dd = DataDictionary;
            if(dd != null)
            {
                modifier.idUser = dd.CurrentUser.Id;
                modifier.idVersion = dd.CurrentVersion.Id;
            }
        }

        /// <summary>
        /// Gets the modified version.
        /// </summary>
        /// <value>The modified version.</value>
        public DDDictionaryVersion ModifiedVersion
        {
            get
            {
                try
                {
                    // An unknown version id falls back to the current version, which is stored in
                    // this copy and saved through Parent unless the dictionary is read-only.
                    return DataDictionary == null ? null : DataDictionary.Versions[modifier.idVersion];
                }
                catch(IdNotFoundException)
                {
                    var res = DataDictionary.CurrentVersion;
                    modifier.idVersion = res.Id;
                    if(DataDictionary != null && !DataDictionary.ReadOnly)
                        Parent.Update();
                    return res;
                }
            }
        }

        /// <summary>
        /// Gets the modified time.
        /// </summary>
        /// <value>The modified time.</value>
        public DateTime Modified
        {
            get { return modifier.time; }
        }

        /// <summary>
        /// Gets the modifier.
        /// </summary>
        /// <value>The modifier.</value>
        public DDUser Modifier
        {
            get
            {
                try
                {
                    // An unknown user id falls back to the current user, and is saved the same way
                    // as for the version.
                    return DataDictionary == null ? null : DataDictionary.Users[modifier.idUser];
                }
                catch(IdNotFoundException)
                {
                    var res = DataDictionary.CurrentUser;
                    modifier.idUser = res.Id;
                    if(DataDictionary != null && !DataDictionary.ReadOnly)
                        Parent.Update();
                    return res;
                }
            }
        }

        #region CreatedProperties
        
        /// <summary>
        /// Gets the creation version.
        /// </summary>
        /// <value>The creation version number.</value>
        public DDDictionaryVersion CreatedVersion
        {
            get
            {
                try
                {
                    return DataDictionary == null ? null : DataDictionary.Versions[creator.idVersion];
                }
                catch(IdNotFoundException)
                {
                    // An unknown creator version falls back to the modified version, which may
                    // itself have just been repaired.
                    var res = ModifiedVersion;
                    creator.idVersion = res.Id;
                    if(DataDictionary != null && !DataDictionary.ReadOnly)
                        Parent.Update();
                    return res;
                }
            }
        }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime Created
        {
            get { return creator.time; }
        }

        /// <summary>
        /// Gets the creator.
        /// </summary>
        /// <value>The creator.</value>
        public DDUser Creator
        {
            get
            {
                try
                {
                    return DataDictionary == null ? null : DataDictionary.Users[creator.idUser];
                }
                catch(IdNotFoundException)
                {
                    // An unknown creator falls back to Modifier, so the current user is used only
                    // if the modifier is unknown too.
                    var res = Modifier;
                    creator.idUser = res.Id;
                    if(DataDictionary != null && !DataDictionary.ReadOnly)
                        Parent.Update();
                    return res;
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies the audit information to a given AuditGroup.
        /// </summary>
        /// <param name="auditGroup">The audit group.</param>
        public void ToAuditGroup(AuditGroup auditGroup)
        {
            auditGroup.CreateUser = creator.idUser.ToClaString();
            auditGroup.CreateVersionNumber = creator.idVersion.ToClaString();
            auditGroup.ModifiedUser = modifier.idUser.ToClaString();
            auditGroup.ModifiedVersionNumber = modifier.idVersion.ToClaString();
            // The same DateTime is given to both the date field and the time field of each pair.
            auditGroup.CreateDate = (Clarion.ClaDate)creator.time;
            auditGroup.CreateTime = new Clarion.ClaTime(creator.time);
            auditGroup.ModifiedDate = (Clarion.ClaDate)modifier.time;
            auditGroup.ModifiedTime = new Clarion.ClaTime(modifier.time);
        }

    }
}
