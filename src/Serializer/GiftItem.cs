/*
 * Serializable record of one gift: its reward type, amount, topic and description, all set by the
 * constructor.
 */
using System;
using UnityEngine;

namespace Serializer
{
    [Serializable]
    public class GiftItem
    {
        public Mission.RewardType type;
        public int value;
        public string topic;
        public string description;

        public GiftItem(Mission.RewardType type, int value, string topic, string description)
        {
            this.type = type;
            this.value = value;
            this.topic = topic;
            this.description = description;
        }
    }
}
