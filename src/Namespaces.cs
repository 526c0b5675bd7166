// using で参照されている名前空間（中身はない）
namespace CommonData { }
namespace CommonDefine { }
namespace Http { }
namespace ProjectX.Ranking { }
namespace ServerDataUtility { }
