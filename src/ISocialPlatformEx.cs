/*
 * Extends Unity's ISocialPlatform with a lookup from an AwardId to the service's achievement name.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SocialPlatforms;



interface ISocialPlatformEx : ISocialPlatform {
    string GetServiceAchievementNameFromAwardId (AwardId awardId);
}
