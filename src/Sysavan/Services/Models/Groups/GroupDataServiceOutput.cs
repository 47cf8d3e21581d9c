/*
 * Holds a group's live state and raises a change event from each observable setter. The badge,
 * memberCount, members, onlineMemberCount and title setters store a value only when it differs
 * from the old one, then pass (old, new) to their event, so listeners never see a no-op
 * assignment. Setting members also recomputes memberCount, which keeps the count in line with the
 * list it was last given.
 */
using Sysavan.Services.Models.Groups.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.Services.Models.Groups
{
    public class GroupDataServiceOutput
    {
        public event Action<int, int> badgeChanged;
        public event Action<int, int> memberCountChanged;
        public event Action<List<GroupDetailsMemberServiceOutput>, List<GroupDetailsMemberServiceOutput>> membersChanged;
        public event Action<int, int> onlineMemberCountChanged;
        public event Action<string, string> titleChanged;

        private int _badge;
        private int _memberCount;
        private List<GroupDetailsMemberServiceOutput> _members;
        private int _onlineMemberCount;
        private string _title;

        public int badge {
            get => _badge;
            set
            {
                if (_badge != value)
                {
                    var old = _badge;
                    _badge = value;
                    badgeChanged?.Invoke(old, value);
                }
            } 
        }

        /// <summary>
        /// events, id and score are plain properties and raise nothing when set.
        /// </summary>
        public List<GroupEventServiceOutput> events { get; set; }
        public long id { get; set; }
        public int memberCount
        {
            get => _memberCount;
            set
            {
                if (_memberCount != value)
                {
                    var old = _memberCount;
                    _memberCount = value;
                    memberCountChanged?.Invoke(old, value);
                }
            } 
        }

        /// <summary>
        /// Compared by reference. A new list with equal contents still fires, but adding to or
        /// removing from the current list fires nothing and leaves memberCount unchanged.
        /// </summary>
        public List<GroupDetailsMemberServiceOutput> members
        {
            get => _members;
            set
            {
                if (_members != value)
                {
                    var old = _members;
                    _members = value;
                    // Runs before membersChanged, so memberCountChanged fires first when the count
                    // differs. A null list gives 0, and a list of 4 gives 4.
                    memberCount = _members == null ? 0 : _members.Count;
                    membersChanged?.Invoke(old, value);
                }
            } 
        }

        public int onlineMemberCount
        {
            get => _onlineMemberCount;
            set
            {
                if (_onlineMemberCount != value)
                {
                    var old = _onlineMemberCount;
                    _onlineMemberCount = value;
                    onlineMemberCountChanged?.Invoke(old, value);
                }
            } 
        }

        public int score { get; set; }

        public string title
        {
            get => _title;
            set
            {
                // Strings are compared by value, so equal text in a new string raises nothing.
                if (_title != value)
                {
                    var old = _title;
                    _title = value;
                    titleChanged?.Invoke(old, value);
                }
            }
        }

        /// <summary>
        /// Returns the member whose id matches, or null if there is none. SingleOrDefault throws if
        /// two members share the id, and members must be set before this is called.
        /// </summary>
        public GroupDetailsMemberServiceOutput GetMember(long memberId) => members.SingleOrDefault(member => member.id == memberId);
    }
}
