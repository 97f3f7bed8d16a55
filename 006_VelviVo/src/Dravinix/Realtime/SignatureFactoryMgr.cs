/*
 * Hands out one shared signature factory, creating a DravinixSignatureFactory on first request and
 * reusing it. Logout drops the cached instance, so the next GetSignatureFactory call builds a new
 * one.
 */
namespace Dravinix.Realtime
{
    /// <summary>
    /// 签名工厂
    /// </summary>
    public class SignatureFactoryMgr : Singleton<SignatureFactoryMgr>
    {
        /// <summary>
        /// 统一返回一个签名者
        /// </summary>
        /// <returns></returns>
        public ISignatureFactory GetSignatureFactory()
        {
            if (_signatureFactory == null)
            {
                _signatureFactory = new DravinixSignatureFactory();
            }

            return _signatureFactory;
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Logout()
        {
            _signatureFactory = null;
        }

        private ISignatureFactory _signatureFactory;
    }
}
