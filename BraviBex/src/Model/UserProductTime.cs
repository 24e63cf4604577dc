namespace BraviBex.Model
{
    using System;

    /// <summary>
    /// Time associated to the user from plans or times products.
    /// </summary>
    public class UserProductTime
    {
        /// <summary>
        /// Gets or sets the user's invoice identifier.
        /// </summary>
        public int invoiceId { get; set; }

        /// <summary>
        /// Gets or sets the user's invoice line product identifier.
        /// </summary>
        public int invoiceLineId { get; set; }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string productName { get; set; }

        /// <summary>
        /// Gets or sets purchase date.
        /// </summary>
        public DateTime purchaseDate { get; set; }

        /// <summary>
        /// Gets or sets the total amount of usage seconds is time.
        /// </summary>
        public double totalSeconds { get; set; }

        /// <summary>
        /// Gets or sets the amount of already used seconds.
        /// </summary>
        public double usedSeconds { get; set; }

        /// <summary>
        /// Gets or sets expires when the client logouts from host .
        /// </summary>
        public bool expiresAtLogout { get; set; }

        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        public DateTime expiryDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is paid.
        /// </summary>
        public bool isPaid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is depleted.
        /// </summary>
        public bool isDepleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is deleted.
        /// </summary>
        public bool isDeleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is voided.
        /// </summary>
        public bool isVoided { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is expired.
        /// </summary>
        public bool isExpired { get; set; }

        /// <summary>
        /// Gets or sets type of plans or times.
        /// </summary>
        public UserProductTimeType type { get; set; }

        /// <summary>
        /// Gets seconds left to use.
        /// </summary>
        public double secondsLeft { get; set; }
    }
}
