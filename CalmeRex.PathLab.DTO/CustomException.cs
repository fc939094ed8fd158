/*
 * Exception that can hold one message in two languages.
 */
using System;

namespace CalmeRex.PathLab.DTO
{
    public class CustomException : Exception
    {
        public string MessageInEnglish { get; set; }
        public string MessageInHindi { get; set; }
        /// <summary>
        /// Message and MessageInEnglish get the same text, and MessageInHindi stays null.
        /// </summary>
        public CustomException(string message)
            : base(message)
        {
            MessageInEnglish = message;
        }
        /// <summary>
        /// The base Message becomes messageInHindi, not the English text.
        /// </summary>
        public CustomException(string messageInEnglish, string messageInHindi)
            : base(messageInHindi)
        {
            MessageInEnglish = messageInEnglish;
            MessageInHindi = messageInHindi;
        }
    }
}
