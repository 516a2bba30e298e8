namespace FennoVan.Backend.Common.Communication
{
    public interface IMessageConverter
    {
        /// <summary>
        /// This is expected to be called before ToBytes or FromBytes.
        /// </summary>
        void Initialize(ITransportSettings transportSettings);
        
        /// <summary>
        ///  Converts a class to its byte[] representation.
        /// </summary>
        byte[] ToBytes(object obj);

        /// <summary>
        ///  Converts a byte[] to a class. Cannot use Generic version because of bug in PropertyPane that displays the property type for the return value instad of the declared type.
        /// </summary>
        object FromBytes<T>(byte[] bytes, int headerSizeInBytes);

        /// <summary>
        /// Reverses the buffer in place, for byte-order conversion.
        /// </summary>
        void ReverseBytes(byte[] buffer);
    }

}
