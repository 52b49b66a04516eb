/*
 * Holds one asset document read from MongoDB: a string id, a type, config text, the ObjectIds of
 * its files, a version and a deleted flag; stored fields not declared here are ignored on read.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace ElleVo.NetworkService.Models
{
    [BsonIgnoreExtraElementsAttribute]
    internal class Asset
    {
        [BsonId]
        public string Id { get; set; }
        public string Type { get; set; }
        public string Config { get; set; }
        public List<ObjectId> Files { get; set; }
        public int Version { get; set; }
        public bool Deleted { get; set; }
    }
}
