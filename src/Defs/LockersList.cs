/*
 * Each row pairs a list id with one locker id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class LockersList
    {
        public string Id;
        public string LockerId;
    }
}
