/*
 * Drives a six-button record navigator. The buttons move a current position through a bound data
 * object, and a text box shows the position as "current of total". The host calls AssignNavX
 * first. It counts the object's records and sets the size, skip offset, first index and current
 * position through property setters. Each setter clamps its value, stores it in a nullable field
 * and calls RefreshCache to copy the fields into the application Cache, from which RetrieveCache
 * restores them on postbacks. The CurrentIndex, TotalRecords and PreviousIndex getters read the
 * Cache rather than the fields, and exceptions of the caught types are handed to
 * MessageControl.ErrMsgX instead of reaching the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Timers;
using System.Drawing;
using NameSpaceX;

namespace WebControlLibraryX
{
    public partial class WebNavControlX : UserControl
    {
        //member and system variables
        System.Timers.Timer TimerX = new System.Timers.Timer();

        /// <summary>
        /// Type name of the bound object; AssignNavX sets it to empty first and to the runtime type
        /// name once counting succeeds, and RetrieveCache turns a missing entry into an empty
        /// string.
        /// </summary>
        string mObjectName;
        /// <summary>
        /// The backing fields are nullable so RefreshCache can skip values never set, but
        /// RetrieveCache uses Convert, which turns a missing entry into 0 or false, so after a
        /// postback none of them is null.
        /// </summary>
        Nullable<int> mTotalRecords;
        /// <summary>
        /// Only ever 0 or 1 through the FirstIndex setter: 0 for zero-based data, 1 for one-based.
        /// </summary>
        Nullable<byte> mFirstIndex;
        Nullable<int> mCurrentIndex;
        Nullable<int> mPreviousIndex;
        /// <summary>
        /// Number of positions the fast buttons jump; a byte, so at most 255, and clamped to
        /// TotalRecords by its setter.
        /// </summary>
        Nullable<byte> mRecordSkipOffset;
        /// <summary>
        /// 1 to 3, matching the Small, Medium and Large constants that SetControlSize switches on.
        /// </summary>
        Nullable<byte> mControlSize;
        Nullable<byte> mScrollSpeed;
        /// <summary>
        /// Used as the timer interval in milliseconds by StartTimerX, kept between 100 and 2000 by
        /// its setter.
        /// </summary>
        Nullable<short> mScrollDelay;
        /// <summary>
        /// Together with mSecondaryDelay, this marks which delay phase the timer is in; StopTimerX
        /// moves from the primary to the secondary phase and keeps restarting while the secondary
        /// flag is set.
        /// </summary>
        Nullable<bool> mPrimaryDelay;
        Nullable<bool> mSecondaryDelay;

        /// <summary>
        /// Values of ControlSize; the ControlSize setter clamps anything else into 1..3.
        /// </summary>
        const byte Small = 1;
        const byte Medium = 2;
        const byte Large = 3;
        /// <summary>
        /// Longest text the record box shows; the designer also uses it as the box's MaxLength, and
        /// UpdateTextBox swaps the total for "Limit" beyond it.
        /// </summary>
        const byte MaxDisplaySize = 19;
        static readonly TimeSpan CacheTimeout = TimeSpan.FromMinutes(20); // as an idle session

        //control event handlers
        public event CurrentRecordChangeEventHandler CurrentRecordChange;
        /// <summary>
        /// Delegates take no arguments; subscribers such as UpdateTextBox read the new state back
        /// through the properties.
        /// </summary>
        public delegate void CurrentRecordChangeEventHandler();

        public event TotalRecordsChangeEventHandler TotalRecordsChange;
        public delegate void TotalRecordsChangeEventHandler();

        public event ControlSizeChangeEventHandler ControlSizeChange;
        public delegate void ControlSizeChangeEventHandler();

        //page event handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            // A new control instance is built for each request, so the handlers are attached again
            // on every load; without this a setter would raise its event with no subscribers and
            // the display would not refresh.
            CurrentRecordChange += UpdateTextBox;
            ControlSizeChange += SetControlSize;
            TotalRecordsChange += UpdateTextBox;
            TimerX.Elapsed += HandleTimerXElapsed;

            // On the first request any values already set, for example by an earlier AssignNavX,
            // are written to the Cache and shown. On a postback the fields are rebuilt from the
            // Cache before anything reads them.
            if (IsPostBack == false)
            {
                RefreshCache();
                UpdateTextBox();
            }
            else
            {
                RetrieveCache();
            }
            // Runs on every request. It reads ControlSize, whose getter casts the field, so a size
            // must have been set or restored by now.
            SetControlSize();
        }

        //Cache functions
        protected void RefreshCache()
        {
           // Only non-null fields are written, so a key already in the Cache keeps its older value
           // when its field is null. The Cache is application-wide, so each key starts with this
           // instance's CacheKey, and an entry unread for CacheTimeout is dropped.
           if (mObjectName != null) {Cache.Insert(CacheKey + "mObjectName", mObjectName, null, Cache.NoAbsoluteExpiration, CacheTimeout);}
            if (mTotalRecords != null) {Cache.Insert(CacheKey + "mTotalRecords", mTotalRecords, null, Cache.NoAbsoluteExpiration, CacheTimeout);}
            if (mFirstIndex != null) { Cache.Insert(CacheKey + "mFirstIndex", mFirstIndex, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mCurrentIndex != null) { Cache.Insert(CacheKey + "mCurrentIndex", mCurrentIndex, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mPreviousIndex != null) { Cache.Insert(CacheKey + "mPreviousIndex", mPreviousIndex, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mRecordSkipOffset != null) { Cache.Insert(CacheKey + "mRecordSkipOffset", mRecordSkipOffset, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mControlSize != null) { Cache.Insert(CacheKey + "mControlSize", mControlSize, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mScrollSpeed != null) { Cache.Insert(CacheKey + "mScrollSpeed", mScrollSpeed, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mScrollDelay != null) { Cache.Insert(CacheKey + "mScrollDelay", mScrollDelay, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mPrimaryDelay != null) { Cache.Insert(CacheKey + "mPrimaryDelay", mPrimaryDelay, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
            if (mSecondaryDelay != null) { Cache.Insert(CacheKey + "mSecondaryDelay", mSecondaryDelay, null, Cache.NoAbsoluteExpiration, CacheTimeout); }
        }

        // Made on this instance's first request and carried in its view state, so two users, two
        // windows or two navigators on one page each keep their own entries.
        protected string CacheKey
        {
            get
            {
                if (ViewState["CacheKey"] == null) { ViewState["CacheKey"] = Guid.NewGuid().ToString(); }
                return (string)ViewState["CacheKey"];
            }
        }

        /// <summary>
        /// Each missing or expired entry becomes 0, false or an empty string through Convert. A
        /// following RefreshCache then writes these defaults back, so they replace nothing but
        /// absent keys.
        /// </summary>
        protected void RetrieveCache()
        {
            mObjectName = Convert.ToString(Cache[CacheKey + "mObjectName"]);
            mTotalRecords = Convert.ToInt32(Cache[CacheKey + "mTotalRecords"]);
            mFirstIndex = Convert.ToByte(Cache[CacheKey + "mFirstIndex"]);
            mCurrentIndex = Convert.ToInt32(Cache[CacheKey + "mCurrentIndex"]);
            mPreviousIndex = Convert.ToInt32(Cache[CacheKey + "mPreviousIndex"]);
            mRecordSkipOffset = Convert.ToByte(Cache[CacheKey + "mRecordSkipOffset"]);
            mControlSize = Convert.ToByte(Cache[CacheKey + "mControlSize"]);
            mScrollSpeed = Convert.ToByte(Cache[CacheKey + "mScrollSpeed"]);
            mScrollDelay = Convert.ToInt16(Cache[CacheKey + "mScrollDelay"]);
            mPrimaryDelay = Convert.ToBoolean(Cache[CacheKey + "mPrimaryDelay"]);
            mSecondaryDelay = Convert.ToBoolean(Cache[CacheKey + "mSecondaryDelay"]);
        }

        //control access methods

        public void AssignNavX(object ObjectX, byte ControlSize, byte RecordOffset, bool ZeroBasedIndex = true)  // prerequisite method to be called
        {
            // The order of steps matters. TotalRecords is cached before RecordSkipOffset,
            // FirstIndex and CurrentIndex clamp against it. For example, a DataTable of 40 rows
            // with offset 15 and zero-based indexing gives TotalRecords 40, skip 15, FirstIndex 0,
            // CurrentIndex 0 and LastIndex 39.
            try
            {
                // Reset first so a failed bind leaves an empty name rather than the previous
                // object's type name.
                mObjectName = string.Empty;
                // Goes through the setter, which clamps to 1..3 and raises ControlSizeChange, so
                // the layout is applied at once.
                this.ControlSize = ControlSize;
                if (ObjectX != null)
                {
                    // Types are matched by exact runtime type name, so a subclass of DataSet,
                    // DataTable or List<string> reaches the throw; only arrays, DictionaryBase and
                    // CollectionBase below are matched with "is" and so also accept derived types.
                    if (ObjectX.GetType().ToString() == typeof(DataSet).ToString())
                    { this.TotalRecords = ((DataSet)ObjectX).Tables.Count; } // dataset
                    else if (ObjectX.GetType().ToString() == typeof(DataTable).ToString())
                    { this.TotalRecords = ((DataTable)ObjectX).Rows.Count; } // datatable
                    else if (ObjectX.GetType().ToString() == typeof(DataRow).ToString())
                    { this.TotalRecords = ((DataRow)ObjectX).ItemArray.Length; } // datarow
                    else if (ObjectX.GetType().ToString() == typeof(string[]).ToString())
                    { this.TotalRecords = ((string[])ObjectX).GetUpperBound(0) + 1; } // string1darray
                    else if (ObjectX.GetType().ToString() == typeof(CollectionBase).ToString())
                    { this.TotalRecords = ((CollectionBase)ObjectX).Count; } //collectionbase
                    else if (ObjectX.GetType().ToString() == typeof(List<string>).ToString())
                    { this.TotalRecords = ((List<string>)ObjectX).Count; }  //list generic
                    else if (ObjectX is System.Array)
                    { this.TotalRecords = ((System.Array)ObjectX).GetLength(0); } // 1d array
                    else if (ObjectX is DictionaryBase)
                    { this.TotalRecords = ((DictionaryBase)ObjectX).Count; } // dictionarybase
                    else if (ObjectX is CollectionBase)
                    { this.TotalRecords = ((CollectionBase)ObjectX).Count; } // collection2dbase
                    else
                    {
                        // Caught below and reported, so AssignNavX returns normally with
                        // mObjectName left empty and no positions set.
                        throw new ArgumentException("Unable to handle data object presented for new instance.");
                    }

                    // Recorded only after a count was obtained; HandleButtonDown checks this name
                    // before moving.
                    mObjectName = ObjectX.GetType().ToString();
                    // Clamped against the total cached just above, e.g. offset 15 with 10 records
                    // is stored as 10.
                    this.RecordSkipOffset = RecordOffset;
                    // The FirstIndex setter turns any nonzero value into 1 and forces 0 when the
                    // total is 0.
                    if (ZeroBasedIndex == true) { this.FirstIndex = 0; } else { this.FirstIndex = 1; }
                    // Goes through the CurrentIndex setter, which caches the position and raises
                    // CurrentRecordChange.
                    this.CurrentIndex = this.FirstIndex;
                }
                else
                {
                    // A null object is refused the same way; mObjectName stays empty.
                    throw new ArgumentException("The object is nothing and cannot be handled");
                }
            }
            catch (ArgumentException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
            catch (IndexOutOfRangeException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
            catch (OverflowException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
            catch (ApplicationException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
        }

        /// <summary>
        /// Always returns the same fixed text.
        /// </summary>
        public string BuildVersion // revision and retail build, Development or Release
        {
            get
            {
                return "Release";
            }
        }

        /// <summary>
        /// The getter returns the field only; the setter stores null as an empty string and caches
        /// it.
        /// </summary>
        public string ObjectName
        {
            get { return mObjectName; }
            set
            {
                try
                {
                    if (value != null) { mObjectName = value; } else { mObjectName = string.Empty; }

                    RefreshCache();
                }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        /// <summary>
        /// Casting the nullable field throws InvalidOperationException when no size has been set or
        /// restored yet, so this getter needs AssignNavX or a postback restore first.
        /// </summary>
        public byte ControlSize
        {
            /// <summary>
            /// Get or set size of control.
            /// </summary>
            get { return (byte)mControlSize; }
            // Out-of-range values clamp, e.g. 0 becomes Small and 7 becomes Large. Both remaining
            // branches store the value, so any value from 1 to 3 is kept as given.
            set
            {
                try
                {
                    //this is just a container for valid settings
                    if (value < Small) { mControlSize = Small; }
                    else if (value > Large) { mControlSize = Large; }
                    else if (mControlSize == null) { mControlSize = value; }
                    else if (value != mControlSize) { mControlSize = value; }

                    // ControlSizeChange is raised even when the size did not change; its handler
                    // SetControlSize reads the field, so the order with RefreshCache does not
                    // matter here.
                    if (ControlSizeChange != null) { ControlSizeChange(); }
                    RefreshCache();
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        [Description("Get or set number of records to skip when user clicks fast forward/reverse button. Default is 15.")]
        public byte RecordSkipOffset
        {
            get { return (byte)mRecordSkipOffset; }
            set
            {
                try
                {
                    // A skip larger than the total is cut to the total, e.g. 15 with 10 records
                    // stores 10. While no total is cached, the comparison with null is false and
                    // the value is stored unchanged.
                    if (value > TotalRecords)
                    {
                        if (TotalRecords > short.MaxValue)
                        {
                            mRecordSkipOffset = byte.MaxValue;
                        }
                        else
                        {
                            mRecordSkipOffset = Convert.ToByte(TotalRecords);
                        }
                    }
                    else { mRecordSkipOffset = value; }

                    RefreshCache();
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }

            }
        }

        [Description("Get or set first index associated with last record pointer in navigation control. Set automatically, but can be manually set in order to start at a different position. Default is 0.")]
        public byte FirstIndex
        {
            // Reads the field, not the Cache, and gives 0 when it was never set.
            get { return mFirstIndex == null ? (byte)0 : (byte)mFirstIndex; }
            set
            {
                try
                {
                    // Any nonzero value means one-based, e.g. 5 stores 1. A total of exactly 0
                    // forces 0, while a null total does not.
                    if (value == 0 || TotalRecords == 0)
                    {
                        mFirstIndex = 0;
                    }
                    else
                    {
                        mFirstIndex = 1;
                    }
                    RefreshCache();
                }
                catch (InvalidCastException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }

        }

        /// <summary>
        /// Computed on each read from the cached TotalRecords and FirstIndex; it is never stored.
        /// </summary>
        [Description("Get last index associated with last record pointer in navigation control. Automatically set and not user definable.")]
        public int LastIndex
        {
            get
            {
                int f_lastIndex;
                try
                {
                    if (TotalRecords <= 0)
                    {
                        f_lastIndex = 0;
                    }
                    else
                    {
                        // Last valid position, e.g. 40 records zero-based gives 40 + (0 - 1) = 39,
                        // and one-based gives 40 + (1 - 1) = 40.
                        f_lastIndex = (TotalRecords.Value + (FirstIndex - 1));
                    }
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); f_lastIndex = 0; }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); f_lastIndex = 0; }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); f_lastIndex = 0; }

                return f_lastIndex;
            }

        }

        [Description("Get or set current index associated with navigation control. Set by user or by navigation control buttons.")]
        public Nullable<int> CurrentIndex
        {
            /// <summary>
            /// Get or set current index associated with final object returned to client.
            /// </summary>
            get
            {
                // Read from the Cache, so a position set on the field shows here only after
                // RefreshCache. It is null when nothing was cached or the entry expired.
                if (Cache[CacheKey + "mCurrentIndex"] == null)
                {
                    return null;
                }
                return Convert.ToInt32(Cache[CacheKey + "mCurrentIndex"]);
            }
            set
            {
                try
                {
                    // With no positive total cached, the value is ignored: nothing is stored,
                    // cached or raised.
                    if (TotalRecords > 0)
                    {
                        // Out-of-range values clamp to the ends. For example, with 40 records
                        // zero-based and current 30, setting 50 stores PreviousIndex 30 and
                        // current 39. Unlike the in-range branch, these casts need a position to
                        // exist already.
                        if (value < FirstIndex)
                        {
                            PreviousIndex = (int)mCurrentIndex;
                            mCurrentIndex = FirstIndex;
                        }
                        else if (value > LastIndex)
                        {
                            PreviousIndex = (int)mCurrentIndex;
                            mCurrentIndex = LastIndex;
                        }
                        else
                        {
                            if (mCurrentIndex != null) // include conditional because currentindex can be null but previousindex requires an integer value
                            {
                                PreviousIndex = (int)mCurrentIndex;
                            }
                            mCurrentIndex = value;
                        }

                        RefreshCache();
                        // Raised after caching because UpdateTextBox reads CurrentIndex back from
                        // the Cache; raising first would show the old position.
                        if (CurrentRecordChange != null) { CurrentRecordChange(); } // can be null
                    }
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        [Description("Get or set previous index associated with navigation control. Not neccessarily the index next to the current index.")]
        public int PreviousIndex
        {
            // Unboxes the Cache entry directly, so it needs a cached value.
            get { return (int)Cache[CacheKey + "mPreviousIndex"]; }
            set
            {
                try
                {
                    // Clamped to the same FirstIndex..LastIndex range as CurrentIndex; with no
                    // positive total it becomes 0.
                    if (TotalRecords > 0)
                    {
                        if (value < FirstIndex)
                        {
                            mPreviousIndex = FirstIndex;
                        }
                        else if (value > LastIndex)
                        {
                            mPreviousIndex = LastIndex;
                        }
                        else
                        {
                            mPreviousIndex = value;
                        }
                    }
                    else { mPreviousIndex = 0; }

                    RefreshCache();
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }

            }

        }

        [Description("Get or set total number of records. Determined automatically or set by user.")]
        public Nullable<int> TotalRecords
        {
            get
            {
                // Read from the Cache, so LastIndex, RecordSkipOffset and the other clamps see a
                // total only after it has been cached.
                if (Cache[CacheKey + "mTotalRecords"] == null)
                {
                    return null;
                }
                else
                {
                    return (int)Cache[CacheKey + "mTotalRecords"];
                }
            }
            set
            {
                try
                {
                    // A zero or negative total sets the field to 0 and jumps to the catch with the
                    // range message. RefreshCache is skipped, so the Cache keeps the earlier total
                    // and TotalRecordsChange is not raised.
                    if (value <= 0) { mTotalRecords = 0; throw new IndexOutOfRangeException(); }

                    // The first positive value is taken as is, as is one that follows a 0 (a refused
                    // total, or a postback that found no total in the Cache).
                    if (mTotalRecords == null || mTotalRecords <= 0)
                    {
                        mTotalRecords = value;
                    }
                    else
                    {
                        // supercedes other totalrecord setting since this is the base record originally set
                        // {control}.AssignNavX supplies the object and/or knows the record count already, but can be manually determined
                        // if for some reason the original total record count is miscalculated.

                        if (mTotalRecords > value)
                        {
                            mTotalRecords = value;
                            // LastIndex reads TotalRecords from the Cache, so the new total is
                            // cached before the positions are compared with it.
                            RefreshCache();

                            // Positions are pulled into the shrunken range, e.g. total 40 cut to
                            // 20 zero-based moves current 30 to 19. The current position is set on
                            // the field, so neither PreviousIndex nor CurrentRecordChange is
                            // touched by this.
                            if (mCurrentIndex > LastIndex) mCurrentIndex = LastIndex;
                            else if (mCurrentIndex <= FirstIndex) mCurrentIndex = FirstIndex;

                            // Goes through the PreviousIndex setter, which clamps and caches.
                            if (mPreviousIndex > LastIndex) PreviousIndex = LastIndex; 
                            else if (mPreviousIndex <= FirstIndex) PreviousIndex = FirstIndex;
                        }
                        else if (mTotalRecords > 0)
                        {
                            // A larger total is stored as is; the positions stay valid, so they
                            // are left alone.
                            if (mTotalRecords != value)
                            {
                                mTotalRecords = value;
                            }
                        }
                        else throw new ApplicationException();
                    }

                    // Cached before the event because UpdateTextBox reads TotalRecords from the
                    // Cache.
                    RefreshCache();
                    if (TotalRecordsChange != null)
                    {
                        TotalRecordsChange();
                    }
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, ("Total number of records must be greater than 0 and less than or equal to " + int.MaxValue + "."), true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }


            }
        }

        public void UpdateTextBox()
        {

            string f_display;
            try
            {
                // Shows positions one-based: checkzero is 1 for zero-based data and 0 for
                // one-based. For example, zero-based current 0 of 40 shows "1  of   40".
                byte checkzero = Convert.ToByte(1 - FirstIndex);
                f_display = Convert.ToString(CurrentIndex + checkzero) + "  of   " + Convert.ToString(TotalRecords);
                // Over 19 characters the total is replaced, e.g. current 1234568 of 2000000000 is
                // 24 characters and becomes "1234568  of   Limit". The real values stay in the
                // Cache.
                if (f_display.Length > MaxDisplaySize) { f_display = Convert.ToString(CurrentIndex + checkzero) + "  of   Limit"; }
                RecordPointerTextBox.Text = f_display;
                // The update panel is in Conditional mode, so without this call a partial postback
                // would not refresh the box.
                UpdatePanelX.Update();
            }
            catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (StackOverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (NullReferenceException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
        }

        [Description("Get or set scrolling delay associated with control navigation buttons. Range : 100 - 2000. Higher the number the longer the delay. Default is 700.")]
        public short ScrollDelay
        {
            get { return (short)mScrollDelay; }
            set
            {
                try
                {
                    // Clamped to 100..2000 ms, e.g. 50 becomes 100 and 5000 becomes 2000. Both
                    // remaining branches store the value.
                    if (value < 100) { mScrollDelay = 100; }
                    else if (value > 2000) { mScrollDelay = 2000; }
                    else if (mScrollDelay == null) { mScrollDelay = value; }
                    else if (value != mScrollDelay) { mScrollDelay = value; }

                    RefreshCache();
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        [Description("Get or set scrolling speed associated with control navigation buttons. Range : 10 - 120. Higher number means slower the scrolling. Default is 50.")]
        public byte ScrollSpeed
        {
            get { return (byte)mScrollSpeed; }
            set
            {
                try
                {
                    byte minSpeed = 10; // stores a value because I may need to modify it
                    byte maxSpeed = 120;

                    // A value below 10 is assigned through the property, so the setter runs once
                    // more with 10, which lands in the in-range branch. For example, 5 ends as 10.
                    // A first value is stored because comparing with a null field is always
                    // unequal.
                    if (value < minSpeed) { ScrollSpeed = minSpeed; }
                    else if (value > maxSpeed) { mScrollSpeed = maxSpeed; }
                    else if (value != mScrollSpeed) { mScrollSpeed = value; }

                    RefreshCache();
                }
                catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        public bool PrimaryDelay
        {
            // Casts the field, so the flag must have been set or restored by RetrieveCache, which
            // turns a missing entry into false.
            get { return (bool)mPrimaryDelay; }
            set
            {
                try
                {
                    // Cached at once so the phase survives into the next request.
                    mPrimaryDelay = value;
                    RefreshCache();
                }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        public bool SecondaryDelay
        {
            get { return (bool)mSecondaryDelay; }
            set
            {
                try
                {
                    mSecondaryDelay = value;
                    RefreshCache();
                }
                catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
            }
        }

        //Timer X/Delay functions
        private void StartTimerX()
        {
            try
            {
                // Removing before adding keeps a single Elapsed subscription even though Page_Load
                // has already added one, so repeated starts do not stack handlers.
                TimerX.Elapsed -= HandleTimerXElapsed;
                TimerX.Elapsed += HandleTimerXElapsed;
                // ScrollDelay is in milliseconds, the unit of Timer.Interval.
                TimerX.Interval = ScrollDelay;
                TimerX.Start();
            }
            catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
        }

        private void StopTimerX()
        {
            try
            {
                // Stopping first means each tick either ends the cycle or restarts it with a fresh
                // interval.
                TimerX.Stop();
                TimerX.Enabled = false;
                if (PrimaryDelay == true) //--> next check secondary delay...continuously doing this until we reach 
                {                         // target destination letting go of the button will break the loop
                    PrimaryDelay = false;
                    SecondaryDelay = true;
                    StartTimerX();
                }
                else if (SecondaryDelay == true)
                {
                    // While SecondaryDelay stays true the timer restarts after every interval;
                    // only clearing both flags, as HandleButtonRelease does, lets it stay stopped.
                    StartTimerX();
                }
                else
                {
                    TimerX.Stop();
                    TimerX.Enabled = false;
                }
            }
            catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this runs outside the
        /// request that started the timer.
        /// </summary>
        private void HandleTimerXElapsed(System.Object sender, EventArgs e)
        {
            try
            {
                StopTimerX();
            }
            catch (ApplicationException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
        }

        protected void HandleButtonRelease(System.Object sender, EventArgs e)
        {
            try
            {
                // Both flags are cleared before stopping so StopTimerX takes its stop branch
                // instead of restarting.
                SecondaryDelay = false;
                PrimaryDelay = false;
                StopTimerX();
            }
            catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
        }

        protected void HandleButtonDown(System.Object sender, EventArgs e)
        {
            try
            {
                bool f_execute = true;
                // Acts only while the timer is not running. TimerX is created with each control
                // instance, so it is stopped when a click arrives.
                if (TimerX.Enabled == false)
                {
                    do
                    {
                        // The single "|" evaluates both sides, so PrimaryDelay is read, and must
                        // have a value, even on the first pass, where f_execute already forces the
                        // move.
                        if ((PrimaryDelay == false) | (f_execute == true))
                        {
                            // CurrentIndex is null while no position is cached, e.g. after a null
                            // object was bound, and then no button moves.
                            if (mObjectName != null && CurrentIndex != null)
                            {
                                // The start position is recorded first; the CurrentIndex setter
                                // then overwrites PreviousIndex again with the position it
                                // replaces.
                                PreviousIndex = (int)CurrentIndex;
                                // Buttons are told apart by comparing the sender with each field.
                                if (sender == FirstRecordButton)
                                {
                                    if (CurrentIndex != FirstIndex)
                                    {
                                        CurrentIndex = FirstIndex;
                                    }
                                }
                                else if (sender == NextRecordButton)
                                {
                                    // Next stops at LastIndex; a click on the last record leaves
                                    // the position and PreviousIndex unchanged.
                                    if (CurrentIndex < LastIndex)
                                    {
                                        CurrentIndex = CurrentIndex + 1;
                                    }
                                }
                                else if (sender == FastForwardButton)
                                {
                                    // Fast forward jumps by RecordSkipOffset or lands on the last
                                    // record. For example, with 40 records zero-based and offset
                                    // 15, current 10 goes to 25. Current 25 meets 40 - 15 = 25 and
                                    // goes to 39, and a total of 15 or less always goes to the
                                    // last record.
                                    if (TotalRecords <= RecordSkipOffset)
                                    {
                                        if (CurrentIndex != LastIndex)
                                        {
                                            CurrentIndex = LastIndex;
                                        }
                                    }
                                    else if (CurrentIndex >= (TotalRecords - RecordSkipOffset))
                                    {
                                        if (CurrentIndex != LastIndex)
                                        {
                                            CurrentIndex = LastIndex;
                                        }
                                    }
                                    else
                                    {
                                        CurrentIndex = CurrentIndex + RecordSkipOffset;
                                    }
                                }
                                else if (sender == FastReverseButton)
                                {
                                    // The offset is compared with the position itself, not
                                    // FirstIndex + offset. For example, with offset 15, current 20
                                    // goes to 5 and current 15 goes to FirstIndex; one-based
                                    // current 16 goes to 1.
                                    if (CurrentIndex <= RecordSkipOffset)
                                    {
                                        if (CurrentIndex != FirstIndex)
                                        {
                                            CurrentIndex = FirstIndex;
                                        }
                                    }
                                    else
                                    {
                                        CurrentIndex = CurrentIndex - RecordSkipOffset;
                                    }
                                }
                                else if (sender == PreviousRecordButton)
                                {
                                    if (CurrentIndex > FirstIndex)
                                    {
                                        CurrentIndex = CurrentIndex - 1;
                                    }
                                }
                                else if (sender == LastRecordButton)
                                {
                                    if (CurrentIndex != LastIndex)
                                    {
                                        CurrentIndex = LastIndex;
                                    }
                                }
                                else
                                {
                                    // Any sender other than the six buttons is reported through
                                    // the catch below, with no move.
                                    throw new ApplicationException("Unable to determine button click.");
                                }
                            }
                        }
                        f_execute = false; // effects early execution if set to primary delay, which we don't
                        // Cached and redrawn even when no move happened, so the box always matches
                        // the Cache after a click.
                        RefreshCache();
                        UpdateTextBox();
                    }
                    while (!((TimerX.Enabled == false) | (SecondaryDelay == true)));
                }
                // The flags are cleared and the timer stopped after every click, so no delay cycle
                // carries over to the next one.
                SecondaryDelay = false;
                PrimaryDelay = false;
                StopTimerX();
            }
            catch (IndexOutOfRangeException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
            catch (OverflowException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
            catch (ApplicationException ex)
            {
                MessageControl.ErrMsgX(ex, "", true);
            }
        }

        public void SetControlSize()
        {
            try
            {
                // Each case sets the panel size, then places each child div at an absolute left
                // offset, in order: First, Next, FastForward, text box, FastReverse, Previous and
                // Last. Each button and the text box are sized to match their divs.
                switch (ControlSize)
                {
                    case Small:
                        // Small places the controls at 2, 23 and 44 (gaps of 1px), then 76, 167,
                        // 198 and 219; the panel width 241 is 219 + 20 + 2.
                        NavControlPanel.Style.Add("width", "241px");
                        NavControlPanel.Style.Add("height", "24px");

                        DivFirstRecordButton.Style.Add("width", "20px");
                        DivFirstRecordButton.Style.Add("height", "20px");
                        DivFirstRecordButton.Style.Add("left", "2px");
                        DivFirstRecordButton.Style.Add("top", "2px");


                        FirstRecordButton.Width = 20;
                        FirstRecordButton.Height = 20;

                        DivNextRecordButton.Style.Add("width", "20px");
                        DivNextRecordButton.Style.Add("height", "20px");
                        DivNextRecordButton.Style.Add("left", "23px");
                        DivNextRecordButton.Style.Add("top", "2px");


                        NextRecordButton.Width = 20;
                        NextRecordButton.Height = 20;

                        DivFastForwardButton.Style.Add("width", "30px");
                        DivFastForwardButton.Style.Add("height", "20px");
                        DivFastForwardButton.Style.Add("left", "44px");
                        DivFastForwardButton.Style.Add("top", "2px");


                        FastForwardButton.Width = 30;
                        FastForwardButton.Height = 20;

                        DivRecordPointerTextBox.Style.Add("width", "85px");
                        DivRecordPointerTextBox.Style.Add("height", "13px");
                        DivRecordPointerTextBox.Style.Add("left", "76px");
                        DivRecordPointerTextBox.Style.Add("top", "2px");

                        RecordPointerTextBox.Style.Add("Font-Size", "XX-Small");

                        RecordPointerTextBox.Width = 85;
                        RecordPointerTextBox.Height = 13;

                        DivFastReverseButton.Style.Add("width", "30px");
                        DivFastReverseButton.Style.Add("height", "20px");
                        DivFastReverseButton.Style.Add("left", "167px");
                        DivFastReverseButton.Style.Add("top", "2px");


                        FastReverseButton.Width = 30;
                        FastReverseButton.Height = 20;

                        DivPreviousRecordButton.Style.Add("width", "20px");
                        DivPreviousRecordButton.Style.Add("height", "20px");
                        DivPreviousRecordButton.Style.Add("left", "198px");
                        DivPreviousRecordButton.Style.Add("top", "2px");


                        PreviousRecordButton.Width = 20;
                        PreviousRecordButton.Height = 20;

                        DivLastRecordButton.Style.Add("width", "20px");
                        DivLastRecordButton.Style.Add("height", "20px");
                        DivLastRecordButton.Style.Add("left", "219px");
                        DivLastRecordButton.Style.Add("top", "2px");


                        LastRecordButton.Width = 20;
                        LastRecordButton.Height = 20;
                        break;
                    case Medium:
                        // Medium matches the layout the controls are built with. The lefts are 3,
                        // 36 (3 + 30 + 3), 69, 122 (69 + 50 + 3), 254 (122 + 126 + 6), 307 and
                        // 340; the panel width 373 is 340 + 30 + 3.
                        NavControlPanel.Style.Add("width", "373px");
                        NavControlPanel.Style.Add("height", "34px");

                        DivFirstRecordButton.Style.Add("width", "30px");
                        DivFirstRecordButton.Style.Add("height", "30px");
                        DivFirstRecordButton.Style.Add("left", "3px");
                        DivFirstRecordButton.Style.Add("top", "2px");


                        FirstRecordButton.Width = 30;
                        FirstRecordButton.Height = 30;

                        DivNextRecordButton.Style.Add("width", "30px");
                        DivNextRecordButton.Style.Add("height", "30px");
                        DivNextRecordButton.Style.Add("left", "36px");
                        DivNextRecordButton.Style.Add("top", "2px");


                        NextRecordButton.Width = 30;
                        NextRecordButton.Height = 30;

                        DivFastForwardButton.Style.Add("width", "50px");
                        DivFastForwardButton.Style.Add("height", "30px");
                        DivFastForwardButton.Style.Add("left", "69px");
                        DivFastForwardButton.Style.Add("top", "2px");


                        FastForwardButton.Width = 50;
                        FastForwardButton.Height = 30;

                        DivRecordPointerTextBox.Style.Add("width", "126px");
                        DivRecordPointerTextBox.Style.Add("height", "16px");
                        DivRecordPointerTextBox.Style.Add("left", "122px");
                        DivRecordPointerTextBox.Style.Add("top", "7px");

                        RecordPointerTextBox.Style.Add("Font-Size", "Small");

                        RecordPointerTextBox.Width = 126;
                        RecordPointerTextBox.Height = 16;

                        DivFastReverseButton.Style.Add("width", "50px");
                        DivFastReverseButton.Style.Add("height", "30px");
                        DivFastReverseButton.Style.Add("left", "254px");
                        DivFastReverseButton.Style.Add("top", "2px");


                        FastReverseButton.Width = 50;
                        FastReverseButton.Height = 30;

                        DivPreviousRecordButton.Style.Add("width", "30px");
                        DivPreviousRecordButton.Style.Add("height", "30px");
                        DivPreviousRecordButton.Style.Add("left", "307px");
                        DivPreviousRecordButton.Style.Add("top", "2px");


                        PreviousRecordButton.Width = 30;
                        PreviousRecordButton.Height = 30;

                        DivLastRecordButton.Style.Add("width", "30px");
                        DivLastRecordButton.Style.Add("height", "30px");
                        DivLastRecordButton.Style.Add("left", "340px");
                        DivLastRecordButton.Style.Add("top", "2px");


                        LastRecordButton.Width = 30;
                        LastRecordButton.Height = 30;
                        break;
                    case Large:
                        // Large follows the same pattern with 40px buttons and 65px fast buttons:
                        // 3, 46, 89, 158, 315, 383 and 426, with panel width 470 = 426 + 40 + 4.
                        NavControlPanel.Style.Add("width", "470px");
                        NavControlPanel.Style.Add("height", "45px");

                        DivFirstRecordButton.Style.Add("width", "40px");
                        DivFirstRecordButton.Style.Add("height", "40px");
                        DivFirstRecordButton.Style.Add("left", "3px");
                        DivFirstRecordButton.Style.Add("top", "3px");


                        FirstRecordButton.Width = 40;
                        FirstRecordButton.Height = 40;

                        DivNextRecordButton.Style.Add("width", "40px");
                        DivNextRecordButton.Style.Add("height", "40px");
                        DivNextRecordButton.Style.Add("left", "46px");
                        DivNextRecordButton.Style.Add("top", "3px");


                        NextRecordButton.Width = 40;
                        NextRecordButton.Height = 40;

                        DivFastForwardButton.Style.Add("width", "65px");
                        DivFastForwardButton.Style.Add("height", "40px");
                        DivFastForwardButton.Style.Add("left", "89px");
                        DivFastForwardButton.Style.Add("top", "3px");


                        FastForwardButton.Width = 65;
                        FastForwardButton.Height = 40;

                        DivRecordPointerTextBox.Style.Add("width", "150px");
                        DivRecordPointerTextBox.Style.Add("height", "20px");
                        DivRecordPointerTextBox.Style.Add("left", "158px");
                        DivRecordPointerTextBox.Style.Add("top", "9px");

                        RecordPointerTextBox.Style.Add("Font-Size", "Medium");

                        RecordPointerTextBox.Width = 150;
                        RecordPointerTextBox.Height = 20;

                        DivFastReverseButton.Style.Add("width", "65px");
                        DivFastReverseButton.Style.Add("height", "40px");
                        DivFastReverseButton.Style.Add("left", "315px");
                        DivFastReverseButton.Style.Add("top", "3px");


                        FastReverseButton.Width = 65;
                        FastReverseButton.Height = 40;

                        DivPreviousRecordButton.Style.Add("width", "40px");
                        DivPreviousRecordButton.Style.Add("height", "40px");
                        DivPreviousRecordButton.Style.Add("left", "383px");
                        DivPreviousRecordButton.Style.Add("top", "3px");


                        PreviousRecordButton.Width = 40;
                        PreviousRecordButton.Height = 40;

                        DivLastRecordButton.Style.Add("width", "40px");
                        DivLastRecordButton.Style.Add("height", "40px");
                        DivLastRecordButton.Style.Add("left", "426px");
                        DivLastRecordButton.Style.Add("top", "3px");


                        LastRecordButton.Width = 40;
                        LastRecordButton.Height = 40;
                        break;
                    default:
                        // The setter keeps ControlSize in 1..3, but a 0 restored by RetrieveCache
                        // from a missing entry reaches this branch and is reported through the
                        // catch.
                        throw new ApplicationException("ControlSize is not within allowable range (1-3)");
                }
            }

            catch (IndexOutOfRangeException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (OverflowException ex) { MessageControl.ErrMsgX(ex, "", true); }
            catch (ApplicationException ex) { MessageControl.ErrMsgX(ex, "", true); }
        }

        //control properties
        public Color ControlBackgroundColor
        {
            // The colour properties pass straight through to the panel and the text box; they are
            // not cached.
            get { return NavControlPanel.BackColor; }
            set { NavControlPanel.BackColor = value; }
        }

        public Color DisplayTextColor
        {
            get { return RecordPointerTextBox.ForeColor; }
            set { RecordPointerTextBox.ForeColor = value; }
        }

        public Color DisplayBackgroundColor
        {
            get { return RecordPointerTextBox.BackColor; }
            set { RecordPointerTextBox.BackColor = value; }
        }

        public void ResetDefaultColors()
        {
            // The panel and text-box background match the colours the controls are built with;
            // #E1FFE1 is the same colour as FromArgb(225, 255, 225).
            NavControlPanel.BackColor = Color.Blue;
            RecordPointerTextBox.ForeColor = Color.Black;

            RecordPointerTextBox.BackColor = ColorTranslator.FromHtml("#E1FFE1");
        }

        //control events
        protected void FirstRecordButton_Click(object sender, ImageClickEventArgs e) { HandleButtonDown(sender, e); }

        /// <summary>
        /// Every button forwards to HandleButtonDown with its own sender, which is how
        /// HandleButtonDown tells the buttons apart.
        /// </summary>
        protected void NextRecordButton_Click(object sender, ImageClickEventArgs e)
        {
            HandleButtonDown(sender, e);
        }

        protected void FastForwardButton_Click(object sender, ImageClickEventArgs e)
        {
            HandleButtonDown(sender, e);
        }

        protected void FastReverseButton_Click(object sender, ImageClickEventArgs e)
        {
            HandleButtonDown(sender, e);
        }

        protected void PreviousRecordButton_Click(object sender, ImageClickEventArgs e)
        {
            HandleButtonDown(sender, e);
        }

        protected void LastRecordButton_Click(object sender, ImageClickEventArgs e)
        {
            HandleButtonDown(sender, e);
        }
    }
}
