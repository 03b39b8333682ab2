namespace Clarion.Driver
{
    // The facade interfaces the value kinds and stacks are declared with. Nothing calls through
    // them; each kind's members are on its struct.
    public interface IProtoEvaluator { }
    public interface ICWSTRINGSTACK { }
    public interface ICWDECIMALSTACK { }
    public interface IRealUfo { }
    public interface IStringUfo { }
    public interface IBfloat8Ufo { }
    public interface IBfloat4Ufo { }
    public interface ITimeUfo { }
    public interface IStrValueUfo { }
    public interface IShortUfo { }
    public interface IRefUfo { }
    public interface IPictureUfoS { }
    public interface IPictureUfoR { }
    public interface IPictureUfoL { }
    public interface IPictureUfoD { }
    public interface ILongUfo { }
    public interface IDateUfo { }
    public interface IAStringUfo { }
    public interface IBStringUfo { }
    public interface ICstringUfo { }
    public interface IFloatUfo { }
    public interface IPdecimalUfo { }
    public interface IUlongUfo { }
    public interface IUshortUfo { }
    public interface IByteUfo { }
    public interface IPstringUfo { }
}
