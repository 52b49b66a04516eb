// Stand-in for MLPROXYLib: CoMLProxyClass, the SDK licence proxy. There is no SDK to license here: the licence text is not kept, the exchange data are zero and answers are ignored.
namespace MLPROXYLib
{
    public class CoMLProxyClass
    {
        public void PutString(string licenceInfo)
        {
        }

        public void GetData(out int data1, out int data2)
        {
            data1 = 0;
            data2 = 0;
        }

        public void SetData(int data1, int data2, int data3, int data4)
        {
        }
    }
}
