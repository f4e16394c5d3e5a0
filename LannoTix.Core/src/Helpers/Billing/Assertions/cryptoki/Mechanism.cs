/*
 * Pairs a mechanism type with an optional raw parameter byte array.
 */
using System;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    public class Mechanism
    {
        public MechanismType Type;
        public Byte[] Parameter;

        /// <summary>
        /// Chains to the two-argument constructor, so Parameter stays null.
        /// </summary>
        public Mechanism(MechanismType type) : this(type, null)
        {
            Type = type;    
        }

        public Mechanism(MechanismType type, Byte[] parameter)
        {
            Type = type;
            Parameter = parameter;
        }
    }
}
