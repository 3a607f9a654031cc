/*
 * Models a tree node with two child lists, sub-directories and data items, plus an optional
 * numeric value and a selection flag. Children added through AddDirItem or AddDataItem get dotted
 * Ids built from this node's Id and their position. Two nodes are equal when both Id and Name
 * match.
 */
using System;
using System.Collections.Generic;
using GartaLia.Enums;

namespace GartaLia.CommonModels
{
    [Serializable]
    public class DirectoryItem : IEquatable<DirectoryItem>
    {
        public bool IsSelected { get; set; } = true;

        public DirectoryItem()
        {
            DirectoryItems = new List<DirectoryItem>();
            DataItems = new List<DirectoryItem>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public List<DirectoryItem> DirectoryItems { get; set; }
        public List<DirectoryItem> DataItems { get; set; }
        public DirectoryItem Parent { get; set; }

        public RandomizationTypeEnum RandomizationType { get; set; }

        public double? Value { get; set; }

        /// <summary>
        /// Throws when Value is null; otherwise formats in exponential notation, e.g. 1234.56 gives
        /// "1.234560e+003".
        /// </summary>
        public string StringValue => Value.Value.ToString("e");

        public bool HasDirectoryItems
        {
            get { return DirectoryItems.Count > 0; }
            // Assignments are ignored; the list count alone decides.
            set { }
        }

        public bool HasDataItems
        {
            get { return DataItems.Count > 0; }
            set { }
        }

        public int SrcLineNo { get; set; }

        public void AddDirItem(DirectoryItem directoryItem)
        {
            // The index is the count before adding, so the first child of "0" gets "0.0" and the
            // next "0.1". The two lists count separately, so a data item can share an Id with a
            // directory item.
            directoryItem.GenerateItemId(Id, DirectoryItems.Count);
            DirectoryItems.Add(directoryItem);
        }

        public void AddDataItem(DirectoryItem item)
        {
            item.GenerateItemId(Id, DataItems.Count);
            DataItems.Add(item);
        }

        public void GenerateItemId(string parentId, int itemIndex)
        {
            Id = parentId + "." + itemIndex; //running count
        }

        public bool Equals(DirectoryItem other)
        {
            // Id and Name must be non-null on both nodes, and other must not be null.
            return this.Id.Equals(other.Id) && Name.Equals(other.Name);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() + Name.GetHashCode();
        }
    }
}
