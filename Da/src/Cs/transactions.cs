namespace Da.Cs {
}
