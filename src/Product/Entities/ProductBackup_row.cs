/*
 * Snapshot of a product kept as a backup: its ProductId, Name, Remark and Data block with
 * creation, update and load times, the ProductRowId and ProductLogRowId it refers to, plus backup
 * time, user, log text and LogState.
 */
using System;
using Garretor.Entities;

namespace Garretor.Product.Entities
{
    public class ProductBackup_row : Entity
    {
        public long ProductRowId { get; set; }
        public long ProductLogRowId { get; set; }
        public DateTime? ProductCreationTime { get; set; }
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public byte[] Data { get; set; }
        public DateTime? UpdateTime { get; set; }
        public DateTime? LoadTime { get; set; }
        public DateTime? BackupTime { get; set; }
        public string BackupUserId { get; set; }
        public String BackupLog { get; set; }
        public int LogState { get; set; }
    }
}
